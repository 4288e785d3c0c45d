using System.IO;
using Jalmenex.Base;

namespace Configurator.Exporter
{
    /// <summary>
    /// The WriteEx overloads take IExcelExportConf so sheet protection, style and one-page layout
    /// reach the exporter, which the IExportConf overloads do not carry.
    /// </summary>
    public interface IExcelExporter<TData> : IBaseExporter<TData> where TData : IBaseExportData
    {
        /// <summary> Записать данные в файл </summary>
        DALResult WriteEx(string path, TData data, IExcelExportConf conf);
        /// <summary> Записать данные в stream (например, Файл или область памяти) </summary>
        DALResult WriteEx(Stream stream, TData data, IExcelExportConf conf);
    }
}
