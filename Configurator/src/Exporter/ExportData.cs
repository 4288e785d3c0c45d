using System.Collections.Generic;
using Configurator.Exporter.Data;

namespace Configurator.Exporter
{
    /// <summary> Данные для экспорта/импорта для группы устройств/каналов </summary>
    public class ExportData : IExportData
    {
        /// <summary> Данные список всех устройств/каналов </summary>
        public IEnumerable<IChangedParam> Data { get; }

        /// <summary> Валидны ли данные? </summary>
        public bool IsValid => Data != null;

        /// <summary> constructors </summary>
        public ExportData(IEnumerable<IChangedParam> data)
        {
            // A null sequence is accepted here rather than rejected, and IsValid then reports
            // false; an empty sequence counts as valid.
            Data = data;
        }
    }
}
