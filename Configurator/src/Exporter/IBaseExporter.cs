using System.IO;
using Jalmenex.Base;

namespace Configurator.Exporter
{
    /// <summary> Базовый интерфейса экспорта </summary>
    public interface IBaseExporter<TData> where TData : IBaseExportData
    {
        /// <summary> Имя файла </summary>
        string FileName { get; set; }

        /// <summary> Тип файла </summary>
        string Type { get; }

        /// <summary> Закрыт ли файл на запись </summary>
        bool IsClosed();

        /// <summary> Открыть файл на запись </summary>
        Result<bool, DALError> Open(string? path = default);

        /// <summary> Закрыть файлы на запись </summary>
        Result<bool, DALError> Close();

        /// <summary> Записать данные в файл с учетом типа файла </summary>
        DALResult Export(TData data, IExportConf? conf = default);

        /// <summary> Записать данные в файл </summary>
        DALResult Write(string path, TData data, IExportConf? conf = default);

        /// <summary> Записать данные в stream (например, Файл или область памяти) </summary>
        DALResult Write(Stream stream, TData data, IExportConf? conf = default);
    }
}
