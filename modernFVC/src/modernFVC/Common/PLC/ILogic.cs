namespace modernFVC.Common.PLC
{
    /// <summary>
    /// Интерфейс для загрузки и выгрузки параметров логики
    /// </summary>
    public interface ILogic
    {
        /// <summary>
        /// EventId and ActionId are settable so Deserialize can restore them.
        /// </summary>
        int EventId { get; set; }

        int ActionId { get; set; }

        /// <summary>
        /// Number is read-only, so callers cannot reassign it through this interface.
        /// </summary>
        int Number { get; }

        /// <summary>
        /// Выгрузить настройки
        /// </summary>
        void Serialize(string tag);
        /// <summary>
        /// Загрузить настройки
        /// </summary>
        void Deserialize(string tag);
    }
}
