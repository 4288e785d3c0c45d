using System.IO;

namespace Configurator.Exporter
{
    /// <summary>
    /// Adds CSV writing with an ICsvExportConf, so callers can pass MaxChannelCount, which the
    /// plain IExportConf overloads cannot carry.
    /// </summary>
    public interface ICsvExporter : ITextExporter<IExportData>
    {
        /// <summary> Записать данные в файл </summary>
        DALResult WriteEx(string path, IExportData data, ICsvExportConf conf);

        /// <summary> Записать данные в stream (например, Файл или область памяти) </summary>
        DALResult WriteEx(StreamWriter sw, IExportData data, ICsvExportConf conf);
    }
}
