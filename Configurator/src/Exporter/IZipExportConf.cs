namespace Configurator.Exporter
{
    /// <summary> Конфигурация экспорта данных в zip архив </summary>
    public interface IZipExportConf<T> where T : IExportConf
    {
        /// <summary> Конфигурация экспорта данных </summary>
        T Conf { get; }
        
        /// <summary> Пароль </summary>
        string Password { get; }
    }
}
