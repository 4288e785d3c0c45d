namespace Configurator.Exporter.Data
{
    /// <summary> Тип данных для экспорта в excel данных о измененных параметрах группы </summary>
    public interface IChangedParam
    {
        /// <summary> Заголовок </summary>
        string GroupHeader { get; }

        /// <summary> Порядковый номер </summary>
        string Number { get; }

        /// <summary> Наименование </summary>
        string Name { get; }

        /// <summary> Настройка </summary>
        string Setup1 { get; }

        /// <summary> Данные только для внутренних нужд </summary>
        string Setup2 { get; }
    }
}
