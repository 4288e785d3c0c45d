namespace Configurator.Exporter
{
    /// <summary> Конфигурация экспорта данных </summary>
    public class ExportConf : IExportConf
    {
        /// <summary> Точность округления </summary>
        public int Precision { get; }

        /// <summary> Есть ли заголовок </summary>
        public bool IsHeader { get; }

        /// <summary> constructors </summary>
        public ExportConf(int precision = 3, bool isHeader = true)
        {
            // Precision and IsHeader have no setter, so a configuration is fixed once built and
            // can be shared between exports without copying.
            Precision = precision;
            IsHeader = isHeader;
        }
    }

    /// <summary> Конфигурация экспорта данных </summary>
    public class CsvExportConf : ExportConf, ICsvExportConf
    {
        /// <summary> Макисмальное кол-во каналов </summary>
        public int MaxChannelCount { get; }

        /// <summary> constructors </summary>
        public CsvExportConf(int precision = 3, bool isHeader = true, int maxChannelCount = 32) : base(precision, isHeader)
        {
            // The default of 32 matches the value TableExporter passes to the CsvExporter
            // constructor; no range check is made here, so zero or a negative count is kept as
            // given.
            MaxChannelCount = maxChannelCount;
        }
    }

    /// <summary> Конфигурация экспорта в Excel данных </summary>
    public class ExcelExportConf : ExportConf, IExcelExportConf
    {
        /// <summary> Пароль защиты листа </summary>
        public string Password { get; }

        /// <summary> Защита листа </summary>
        public bool IsProtect { get; }

        /// <summary> Создать стиль Excel листа </summary>
        public bool IsStyle { get; }

        /// <summary> Выгружать данные разделенные по группам на разные листы либо все в один </summary>
        public bool OnePage { get; }

        /// <summary> constructors </summary>
        public ExcelExportConf(string password, int precision = 3, bool isHeader = true, bool isProtect = true, bool isStyle = true, bool isOnePage = false) : base(precision, isHeader)
        {
            // The password is stored as passed, including null; whether it is applied depends on
            // IsProtect, which defaults to true.
            Password = password;
            IsProtect = isProtect;
            IsStyle = isStyle;
            // The parameter is named isOnePage but the property is OnePage; named arguments must
            // use isOnePage, as TableExporter does.
            OnePage = isOnePage;
        }
    }

    /// <summary> Конфигурация экспорта данных в zip архив </summary>
    public class ZipExportConf<T> : IZipExportConf<T> where T : IExportConf
    {
        /// <summary> Конфигурация экспорта данных </summary>
        public T Conf { get; }

        /// <summary> Пароль </summary>
        public string Password { get; }

        /// <summary> constructors </summary>
        public ZipExportConf(T conf, string password = "")
        {
            // The inner configuration is held by reference and T is constrained to IExportConf, so
            // CSV and Excel settings can both be wrapped for an archive.
            Conf = conf;
            Password = password;
        }
    }
}
