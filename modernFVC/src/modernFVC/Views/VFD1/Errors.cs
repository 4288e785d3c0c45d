/*
 * Maps numeric fault codes from a frequency inverter to display text: a code's description, its
 * likely causes and the steps to resolve it. ErrorInfo is a plain record of four strings plus a
 * computed label, and Errors keeps one static, read-only-by-convention list of these records,
 * built once when the class is first used. Callers pass the raw integer code to GetErrorInfo,
 * which turns it into the "ErrNN" key format, searches the list and returns either the stored
 * record or a freshly built placeholder. No call order is required, and the lookup never returns
 * null.
 */
namespace modernFVC.Views.VFD1
{
    using System.Collections.Generic;
    using System.Linq;

    /// <summary>
    /// Класс с информацией по ошибкам ПЧВ
    /// </summary>
    public class ErrorInfo
    {
        /// <summary>
        /// Key in the form "Err" plus at least two digits, for example "Err05"; GetErrorInfo
        /// matches it with ordinal, case-sensitive string equality, so a stored code that differs
        /// in case or padding ("err05", "Err5") would never be found.
        /// </summary>
        public string ErrorCode { get; set; }
        /// <summary>
        /// Short one-line text that DisplayText places after the code; the placeholder from
        /// GetErrorInfo sets it to a generic "error" word.
        /// </summary>
        public string Description { get; set; }
        /// <summary>
        /// May hold several numbered causes in one string, separated by embedded "\n" characters,
        /// so any control showing it must allow multi-line text.
        /// </summary>
        public string Cause { get; set;}
        /// <summary>
        /// Uses the same "\n"-separated numbered layout as Cause; in entries such as Err02, step N
        /// answers cause N, but the counts are not enforced and can differ (Err07 lists two causes
        /// and three steps).
        /// </summary>
        public string Resolution { get; set; }
        /// <summary>
        /// Recomputed on every read, so it always reflects the current ErrorCode and Description;
        /// for the Err09 entry it yields "Err09: " followed by that entry's description, and a null
        /// Description simply leaves the text after the colon empty.
        /// </summary>
        public string DisplayText => $"{ErrorCode}: {Description}";
    }


    /// <summary>
    /// Класс с ошибками ПЧВ
    /// </summary>
    public static class Errors
    {
        // Статический список ошибок.
        private static List<ErrorInfo> errorList = new List<ErrorInfo>
        {
            new ErrorInfo
            {
                // Each entry's ErrorCode is written with two-digit zero padding so it equals the
                // string GetErrorInfo builds with the D2 format. The codes are not contiguous (20,
                // 24, 25, 30 and 33–39 are absent, among others), and those numbers fall through
                // to the placeholder. The codes are all distinct, so order does not affect which
                // entry a lookup finds. Err98 and Err99 carry identical texts and are told apart
                // only by their codes.
                ErrorCode = "Err01",
                Description = "Короткое замыкание со стороны выходной цепи преобразователя",
                Cause = "Короткое замыкание со стороны выходной цепи преобразователя или короткое замыкание на землю.",
                Resolution = "1. Проверить выходную цепь и устранить замыкание.\n2. Обратитесь в сервисный центр."
            },
            new ErrorInfo
            {
                ErrorCode = "Err02",
                Description = "Перегрузка по току при разгоне",
                Cause = "1. Короткое замыкание со стороны выходной цепи преобразователя или короткое замыкание на землю.\n2. Слишком маленькое время разгона.\n3. Производится запуск на вращающемся двигателе.\n4. Несоответствие мощности ПЧВ и применяемого двигателя.\n5. Чрезмерная нагрузка.",
                Resolution = "1. Проверить выходную цепь и устранить замыкание.\n2. Увеличить время разгона.\n3. Выбрать перезапуск с подхватом скорости либо запуск двигателя после его остановки.\n4. Выбрать ПЧВ на ступень мощности выше.\n5. Снизить частоту ударных нагрузок или использовать преобразователь частоты большей мощности."
            },
            new ErrorInfo
            {
                ErrorCode = "Err03",
                Description = "Перегрузка по току при торможении",
                Cause = "1. Короткое замыкание со стороны выходной цепи преобразователя или короткое замыкание на землю.\n2. Слишком маленькое время торможения.\n3. Чрезмерная нагрузка.",
                Resolution = "1. Проверить выходную цепь и устранить замыкание.\n2. Увеличить время торможения.\n3. Снизить частоту ударных нагрузок или использовать преобразователь частоты большей мощности."
            },
            new ErrorInfo
            {
                ErrorCode = "Err04",
                Description = "Перегрузка по току при постоянной скорости",
                Cause = "1. Короткое замыкание со стороны выходной цепи преобразователя или короткое замыкание на землю.\n2. Несоответствие мощности ПЧВ и применяемого двигателя.",
                Resolution = "1. Проверить выходную цепь и устранить замыкание.\n2. Выбрать ПЧВ на ступень мощности выше."
            },
            new ErrorInfo
            {
                ErrorCode = "Err05",
                Description = "Перенапряжение при разгоне",
                Cause = "1. Входное напряжение вне допустимого диапазона.\n2. Нагрузка сама дополнительно разгоняет двигатель во время ускорения.\n3. Слишком маленькое время разгона.\n4. Не установлены внешний тормозной модуль и резисторы.",
                Resolution = "1. Установить номинальное входное напряжение.\n2. Избегать подобной нагрузки.\n3. Увеличить время разгона.\n4. Установить тормозное сопротивление и тормозной модуль (при необходимости)."
            },
            new ErrorInfo
            {
                ErrorCode = "Err06",
                Description = "Перенапряжение при торможении",
                Cause = "1. Входное напряжение вне допустимого диапазона.\n2. Нагрузка сама дополнительно разгоняет двигатель во время торможения.\n3. Слишком маленькое время разгона.\n4. Не установлены внешний тормозной модуль и резисторы.",
                Resolution = "1. Установить номинальное входное напряжение.\n2. Избегать подобной нагрузки.\n3. Увеличить время торможения.\n4. Установить тормозное сопротивление и тормозной модуль (при необходимости)."
            },
            new ErrorInfo
            {
                ErrorCode = "Err07",
                Description = "Перенапряжение при постоянной скорости",
                Cause = "1. Входное напряжение вне допустимого диапазона.\n2. Нагрузка сама дополнительно разгоняет двигатель во время торможения.",
                Resolution = "1. Установить номинальное входное напряжение.\n2. Избегать подобной нагрузки.\n3. Выбрать ПЧВ на ступень мощности выше."
            },
            new ErrorInfo
            {
                ErrorCode = "Err08",
                Description = "Перегрузка буферного сопротивления в цепи постоянного тока",
                Cause = "Входное напряжение вне допустимого диапазона.",
                Resolution = "Установить номинальное входное напряжение."
            },
            new ErrorInfo
            {
                ErrorCode = "Err09",
                Description = "Пониженное напряжение",
                Cause = "1. Мгновенное отключение питания на входе ПЧВ.\n2. Входное напряжение вне допустимого диапазона.\n3. ПЧВ неисправен.",
                Resolution = "1. Сбросить ошибки.\n2. Установить номинальное входное напряжение.\n3. Обратитесь в сервисный центр."
            },
            new ErrorInfo
            {
                ErrorCode = "Err10",
                Description = "Перегрузка инвертора",
                Cause = "1. Нагрузка слишком велика или происходит блокировка ротора двигателя.\n2. Несоответствие мощности ПЧВ и применяемого двигателя.",
                Resolution = "1. Уменьшить нагрузку и проверить электродвигатель.\n2. Выбрать ПЧВ на ступень мощности выше."
            },
            new ErrorInfo
            {
                ErrorCode = "Err11",
                Description = "Перегрузка электродвигателя",
                Cause = "1. Произошла перегрузка либо установлены низкие значения параметров (FA.01 – FA.02).\n2. Несоответствие мощности ПЧВ и применяемого двигателя.",
                Resolution = "1. Проверить нагрузку и верно выбрать уставки срабатывания защит.\n2. Выбрать ПЧВ на ступень мощности выше, уменьшить нагрузку и проверить электродвигатель."
            },
            new ErrorInfo
            {
                ErrorCode = "Err12",
                Description = "Обрыв фазы на входе",
                Cause = "1. Дисбаланс напряжения трехфазной цепи.\n2. Нет электрического контакта на клеммах преобразователя.\n3. ПЧВ неисправен.",
                Resolution = "1. Проверить питающее напряжение.\n2. Затянуть винты клемм и перезапустить ПЧВ.\n3. Обратитесь в сервисный центр."
            },
            new ErrorInfo
            {
                ErrorCode = "Err13",
                Description = "Обрыв фазы на выходе",
                Cause = "1. Повреждение электродвигателя.\n2. Пропадание двух или трех фаз в выходной цепи преобразователя частоты.",
                Resolution = "1. Измерить сопротивление между кабелями электродвигателя и заменить электродвигатель.\n2. Проверить состояние кабелей к электродвигателю. Проверить затяжку винтов."
            },
            new ErrorInfo
            {
                ErrorCode = "Err14",
                Description = "Перегрев IGBT-модуля",
                Cause = "1. Слишком высокая температура окружающей среды.\n2. Забился воздушный фильтр.\n3. Неисправность вентилятора.\n4. Неисправность IGBT-модуля.",
                Resolution = "1. Снизить температуру окружающей среды.\n2. Почистить/заменить воздушный фильтр.\n3. Проверить работу вентилятора и заменить, если неисправен.\n4. Обратитесь в сервисный центр."
            },
            new ErrorInfo
            {
                ErrorCode = "Err15",
                Description = "Неисправность внешнего оборудования",
                Cause = "Наличие сигнала неисправности на многофункциональных входных клеммах.",
                Resolution = "Устранить причину внешней неисправности."
            },
            new ErrorInfo
            {
                ErrorCode = "Err16",
                Description = "Ошибка связи",
                Cause = "1. Нет ответа от ПК.\n2. Неисправность кабеля (короткое замыкание, обрыв).\n3. Не совпадают сетевые настройки.",
                Resolution = "1. Проверить кабель.\n2. Проверить состояние кабеля.\n3. Установить корректные сетевые настройки."
            },
            new ErrorInfo
            {
                ErrorCode = "Err17",
                Description = "Ошибка контактора",
                Cause = "Контактор не замкнут.",
                Resolution = "Обратитесь в сервисный центр."
            },
            new ErrorInfo
            {
                ErrorCode = "Err18",
                Description = "Неисправность цепи измерения тока",
                Cause = "1. Неисправность цепи измерения тока.\n2. Неисправность цепи управления.",
                Resolution = "Обратитесь в сервисный центр."
            },
            new ErrorInfo
            {
                ErrorCode = "Err19",
                Description = "Ошибка при автоматической подстройке двигателя",
                Cause = "1. Несоответствие реальных параметров двигателя с параметрами группы F2.\n2. Превышено время проведения автоматической адаптации.",
                Resolution = "1. Установить параметры двигателя в соответствии с шильдиком.\n2. Проверить моторный кабель."
            },
            new ErrorInfo
            {
                ErrorCode = "Err21",
                Description = "Ошибка чтения/записи параметров",
                Cause = "Неисправность платы управления.",
                Resolution = "Обратитесь в сервисный центр."
            },
            new ErrorInfo
            {
                ErrorCode = "Err22",
                Description = "Ошибка проверки EEPROM при включении питания",
                Cause = "Плата EEPROM повреждена.",
                Resolution = "Обратитесь в сервисный центр."
            },
            new ErrorInfo
            {
                ErrorCode = "Err23",
                Description = "Короткое замыкание на землю",
                Cause = "1. Короткое замыкание со стороны выходной цепи преобразователя или короткое замыкание на землю.\n2. Неисправность платы управления.",
                Resolution = "1. Заменить моторный кабель.\n2. Обратитесь в сервисный центр."
            },
            new ErrorInfo
            {
                ErrorCode = "Err26",
                Description = "Время работы достигло установленного значения",
                Cause = "Время работы достигло установленного значения.",
                Resolution = "Очистить запись с помощью функции инициализации параметров."
            },
            new ErrorInfo
            {
                ErrorCode = "Err27",
                Description = "Пользовательская авария 1",
                Cause = "Наличие сигнала неисправности на многофункциональных входных клеммах.",
                Resolution = "Устранить причину внешней неисправности."
            },
            new ErrorInfo
            {
                ErrorCode = "Err28",
                Description = "Пользовательская авария 2",
                Cause = "Наличие сигнала неисправности на многофункциональных входных клеммах.",
                Resolution = "Устранить причину внешней неисправности."
            },
            new ErrorInfo
            {
                ErrorCode = "Err29",
                Description = "Время нахождения во включенном состоянии достигло установленного значения",
                Cause = "Время нахождения во включенном состоянии достигло установленного значения.",
                Resolution = "Очистить запись с помощью функции инициализации параметров."
            },
            new ErrorInfo
            {
                ErrorCode = "Err31",
                Description = "Потеря обратной связи ПИД-регулятора во время работы",
                Cause = "1. Потеря обратной связи/обрыв провода/неисправность датчика.\n2. Время обнаружения обрыва обратной связи слишком мало.",
                Resolution = "1. Проверить сигнал обратной связи ПИД-регулятора.\n2. Изменить параметры ПИД-регулятора."
            },
            new ErrorInfo
            {
                ErrorCode = "Err32",
                Description = "Поврежден датчик тока",
                Cause = "Обнаружен аномальный ток.",
                Resolution = "Проверьте подключение датчика тока или обратитесь в сервисный центр."
            },
            new ErrorInfo
            {
                ErrorCode = "Err40",
                Description = "Несоответствие нагрузки и мощности инвертора",
                Cause = "1. Нагрузка слишком велика или происходит блокировка ротора двигателя.\n2. Несоответствие мощности ПЧВ и применяемого двигателя.",
                Resolution = "1. Уменьшить нагрузку и проверить электродвигатель.\n2. Выбрать ПЧВ на ступень мощности выше."
            },
            new ErrorInfo
            {
                ErrorCode = "Err98",
                Description = "Ошибка ЛПО",
                Cause = "1. Повреждение кабеля.\n2. Неисправность платы управления.",
                Resolution = "1. Замените кабель выносной ЛПО.\n2. Обратитесь в сервисный центр."
            },
            new ErrorInfo
            {
                ErrorCode = "Err99",
                Description = "Ошибка ЛПО",
                Cause = "1. Повреждение кабеля.\n2. Неисправность платы управления.",
                Resolution = "1. Замените кабель выносной ЛПО.\n2. Обратитесь в сервисный центр."
            }
        };

        /// <summary>
        /// Возвращает информацию по ошибке ПЧВ на основе её числового кода.
        /// Если ошибка не найдена, возвращается запись с описанием "Ошибка".
        /// </summary>
        /// <param name="code">Числовой код ошибки</param>
        /// <returns>Информация по ошибке ПЧВ</returns>
        public static ErrorInfo GetErrorInfo(int code)
        {
            // D2 pads to a minimum of two digits without truncating: 5 becomes "Err05", 40 stays
            // "Err40", 123 becomes "Err123", and a negative value such as -3 becomes "Err-03",
            // which matches no entry.
            string errorCode = $"Err{code:D2}";
            // Linear scan over the static list, stopping at the first record whose code string is
            // exactly equal. With about thirty entries the cost is negligible, and FirstOrDefault
            // yields null when nothing matches rather than throwing.
            var info = errorList.FirstOrDefault(e => e.ErrorCode == errorCode);
            // A hit returns the list's own instance, not a copy. Because every property has a
            // public setter, a caller that changes the returned object changes what every later
            // lookup of that code returns.
            if (info != null)
                return info;
            // Unknown codes get a new placeholder on every call, keeping the formatted code so
            // DisplayText still shows the number the device sent. For example, code 20 produces
            // "Err20" with a generic description, because the list jumps from Err19 to Err21. The
            // placeholder is not added to the list, so repeated lookups of the same unknown code
            // yield separate objects.
            return new ErrorInfo
            {
                ErrorCode = errorCode,
                Description = "Ошибка",
                Cause = "Неизвестный код ошибки.",
                Resolution = "Обратитесь в техническую поддержку."
            };
        }
    }



    

}
