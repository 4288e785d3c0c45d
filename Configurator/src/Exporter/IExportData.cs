using System.Collections.Generic;
using Configurator.Exporter.Data;

namespace Configurator.Exporter
{
    /// <summary> Интерфейс данных для экспорта данных </summary>
    public interface IExportData : IBaseExportData
    {
        /// <summary> Данные список всех устройств/каналов </summary>
        IEnumerable<IChangedParam> Data { get; }
    }
}
