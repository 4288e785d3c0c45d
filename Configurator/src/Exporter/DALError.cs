namespace Configurator.Exporter
{
    /// <summary>
    /// Коды ошибок экспорта/импорта данных
    /// </summary>
    public enum DALError
    {
        /// <summary> Ошибка типа файла </summary>
        FileExtensionError = 11, // Нет расширения файла - отсутствует полный путь к файлу

        /// <summary> Ошибка доступа к файлу </summary>
        FileNoExistError = 20, // Файл не существует

        /// <summary> Ошибка открытия файла </summary>
        CsvOpenError, // Не смог открыть csv файл

        /// <summary> Ошибка открытия файла </summary>
        ExcelOpenError, // Не смог открыть Excel файл

        /// <summary> Ошибка открытия файла </summary>
        JsonOpenError, // Не смог открыть Json файл

        /// <summary> Ошибка открытия файла по записи </summary>
        CsvWriteError, // Нет доступа для записи

        /// <summary> Ошибка открытия файла по записи </summary>
        ExcelWriteError, // Нет доступа для записи

        /// <summary> Ошибка открытия файла по записи </summary>
        JsonWriteError, // Нет доступа для записи

        /// <summary> Некорректные данные для записи </summary>
        CsvWriteIncorrectDataError, // Некорректные данные

        /// <summary> Некорректные данные для записи </summary>
        ExcelWriteIncorrectDataError, // Некорректные данные

        /// <summary> Некорректные данные для записи </summary>
        JsonWriteIncorrectDataError, // Некорректные данные

        /// <summary> Некорректные данные для записи в бинарных данных </summary>
        BinaryCsvWriteIncorrectDataError = 31,

        /// <summary> Ошибка записи бинарных данных </summary>
        BinaryCsvWriteError,

        /// <summary> Ошибки чтения бинарных данных </summary>
        BinaryCsvReadIncorrectDataError,
        
        /// <summary> Ошибки чтения бинарных данных </summary>
        BinaryCsvReadError,
        
        /// <summary> Нет бинарных данных </summary>
        BinaryCsvReadNoData,

        /// <summary> Ошибка чтения csv </summary>
        CsvReadError = 40,

        /// <summary> Ошибка чтения Excel </summary>
        ExcelReadError,

        /// <summary> Ошибка чтения Json </summary>
        JsonReadError,

        /// <summary> Некорректные данные csv </summary>
        CsvReadIncorrectDataError,

        /// <summary> Некорректные данные Excel </summary>
        ExcelReadIncorrectDataError,

        /// <summary> Некорректные данные Json </summary>
        JsonReadIncorrectDataError,

        /// <summary> Нет доступа к директории </summary>
        DirCreateError = 51,

        /// <summary> Ошибка zip </summary>
        ZipError = 61,

        /// <summary> Ошибка записи </summary>
        ZipWriteError,
        
        /// <summary> Ошибка чтения </summary>
        ZipReadError,
        
        /// <summary> Ошибка чтения канала </summary>
        ZipChannelReadError,

        /// <summary> Закрыт ли csv </summary>
        CsvIsClosed = 71,

        /// <summary> Закрыт ли Excel </summary>
        ExcelIsClosed,

        /// <summary> Закрыт ли Json </summary>
        JsonIsClosed,

        /// <summary> Закрыт ли бинарный csv </summary>
        BinCsvIsClosed,

        /// <summary> Неизвестный тип файла </summary>
        UnknownFileTypeError = 101, // Не удается определить тип файла

        /// <summary> Ошибка конфигурации</summary>
        UnknownImportConfError,

        /// <summary> Некорректный типа файла </summary>
        UncorrectFileTypeError,

        /// <summary> Внутренняя ошибка </summary>
        ExceptionError = 111,

        /// <summary> Внутренняя ошибка </summary>
        DataError,
        
        /// <summary> Внутренняя ошибка </summary>
        NoDataError,
        
        /// <summary> Отменить </summary>
        Cancel = 301,

        /// <summary> Неизвестная внутренняя ошибка </summary>
        InternalError = 302
    }
}
