namespace Configurator.Exporter
{
    /// <summary> Конфигурация экспорта данных </summary>
    public interface IExportConf
    {
        /// <summary> Точность округления </summary>
        int Precision { get; }

        /// <summary> Есть ли заголовок </summary>
        bool IsHeader { get; }
    }
}
