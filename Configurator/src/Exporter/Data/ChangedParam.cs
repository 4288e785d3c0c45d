namespace Configurator.Exporter.Data
{
    /// <summary>
    /// All values are kept as strings, including Number, so ordering or formatting of numbers is
    /// left to the caller.
    /// </summary>
    public class ChangedParam : IChangedParam
    {
        /// <summary> Заголовок </summary>
        public string GroupHeader { get; private set; }

        /// <summary> Порядковый номер </summary>
        public string Number { get; private set; }

        /// <summary> Наименование </summary>
        public string Name { get; private set; }

        /// <summary> Настройка </summary>
        public string Setup1 { get; private set; }

        /// <summary> Данные только для внутренних нужд </summary>
        public string Setup2 { get; private set; }

        /// <summary> constructors </summary>
        public ChangedParam(string groupHeader, string number, string name, string setup1, string setup2)
        {
            // Setters are private and set only here, so an instance does not change after
            // construction.
            GroupHeader = groupHeader;
            Number = number;
            Name = name;
            Setup1 = setup1;
            Setup2 = setup2;
        }
    }
}
