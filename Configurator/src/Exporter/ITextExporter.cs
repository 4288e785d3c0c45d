using System.IO;
using Jalmenex.Base;

namespace Configurator.Exporter
{
    /// <summary> Интерфейс экспорта текстовых данных </summary>
    public interface ITextExporter<TData> : IBaseExporter<TData> where TData : IBaseExportData
    {
        /// <summary> Записать каналы в поток </summary>
        DALResult Write(StreamWriter sw, TData data, IExportConf conf);
    }
}
