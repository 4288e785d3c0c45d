namespace Configurator.Exporter
{
    /// <summary> Конфигурация экспорта данных </summary>
    public interface ICsvExportConf : IExportConf
    {
        /// <summary> Макисмальное кол-во каналов </summary>
        int MaxChannelCount { get; }
    }
}
