namespace Configurator.Exporter
{
    /// <summary> Базовый интерфейс данных для экспорта </summary>
    public interface IBaseExportData
    {
        /// <summary> Валидны ли данные? </summary>
        bool IsValid { get; }
    }
}
