namespace Configurator.Exporter
{
    /// <summary> Конфигурация экспорта данных </summary>
    public interface IExcelExportConf : IExportConf
    {
        /// <summary> Пароль защиты листа </summary>
        string Password { get; }
        
        /// <summary> Защита листа </summary>
        bool IsProtect { get; }
        
        /// <summary> Создать стиль Excel листа </summary>
        bool IsStyle { get; }
        
        /// <summary> Выгружать данные разделенные по группам на разные листы либо все в один </summary>
        bool OnePage { get; }
    }
}
