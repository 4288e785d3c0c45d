namespace Configurator.Exporter;

/// <summary>
/// Messages here pair with DALError codes by meaning, not by value; nothing in the type ties a
/// message to a code, so adding a code does not add its text.
/// </summary>
public static class ErrorCode
{
    /// <summary> Некорректный тип файла </summary>
    public const string FILE_EXTENSIONS_ERROR = "Не корректное расширение файла";

    /// <summary> Ошибка доступа </summary>
    public const string FILE_NO_EXIST_ERROR_MSG = "Не существует файла с именем {0}";

    /// <summary> Ошибка открытия файла </summary>
    public const string FILE_OPEN_ERROR_MSG = "Файл не открыт";

    /// <summary> Данные на запись некорректны </summary>
    public const string FILE_WRITE_INCORRECT_DATA_MSG = "Данные на запись в файл не корректны";

    /// <summary> Ошибка создания директории </summary>
    public const string DIR_CREATE_ERROR_MSG = "Ошибка создания директории";

    /// <summary> Ошибка доступа </summary>
    public const string DIR_ERROR_MSG = "Не корректная директории или нет доступа к директории";

    /// <summary> Внутренняя ошибка: Неизвестный тип файла </summary>
    public const string UNKNOWN_FILE_TYPE_ERROR_MSG = "Ошибка определения типа файла";

    /// <summary> Не определена конфигурация импорта </summary>
    public const string UNKNOWN_IMPORT_CONF_ERROR_MSG = "Не определена конфигурация импорта";

    /// <summary> Ошибка определения типа файла: Нет корректного типа файла </summary>
    public const string UNCORRECT_FILE_TYPE_ERROR_MSG = "Некорректный тип файла";

    /// <summary> Ошибка zip </summary>
    public const string ZIP_IMPORTER_ERROR_MSG = "Importer is undefined";
    
    /// <summary> Ошибка zip </summary>
    public const string ZIP_STREAM_ERROR_MSG = "Stream is undefined";
    
    /// <summary> Не корректное имя пути </summary>
    public const string ZIP_PATH_ERROR_MSG = "Не корректный путь";

    /// <summary> В архив не добавлено ни одного файла </summary>
    public const string ZIP_EMPTY_ENTRY_ERROR_MSG = "В архив ни один файл не добавлен";
    
    /// <summary> Не корректное имя файла </summary>
    public const string ZIP_WRITE_ERROR_MSG = "Не корректное имя файла";

    /// <summary> Не корректное данные </summary>
    public const string DATA_ERROR_MSG = "Не корректные данные";
    
    /// <summary> Нет данных </summary>
    public const string NO_DATA_ERROR_MSG = "Отсутствуют данные";
    
    /// <summary> Не найдены данные конфигурации каналов </summary>
    public const string NO_CHANNEL_DATA_ERROR_MSG = "Отсутствуют данные конфигурации каналов";

    /// <summary> Не найдены данные конфигурации приборов </summary>
    public const string NO_DEVICE_DATA_ERROR_MSG = "Отсутствуют данные конфигурации устройств";

    /// <summary> Не найдены данные конфигурации реле </summary>
    public const string NO_RELAY_DATA_ERROR_MSG = "Отсутствуют данные конфигурации реле";
}
