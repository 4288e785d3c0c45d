/*
 * Describes a logic circuit as three int variables joined by two int operators, each an
 * XmlProperty. Serialize and Deserialize hand the same tag to all five, in left-to-right order.
 */
namespace modernFVC.Common.PLC
{
    public class LogicCircuit : ILogic
    {
        public int Number { get; set; }
        /// <summary>
        /// EventId and ActionId default to -1 until assigned, and neither id, nor Number, takes
        /// part in serialization.
        /// </summary>
        public int EventId { get; set; } = -1;
        public int ActionId { get; set; } = -1;
        public ViewModels.XmlProperty<int> Variable1 { get; set; }
        public ViewModels.XmlProperty<int> Operator1 { get; set; }
        public ViewModels.XmlProperty<int> Variable2 { get; set; }
        public ViewModels.XmlProperty<int> Operator2 { get; set; }
        public ViewModels.XmlProperty<int> Variable3 { get; set; }

        /// <summary>
        /// Every variable and operator must be set before this runs.
        /// </summary>
        public void Serialize(string tag)
        {
            Variable1.Serialize(tag);
            Operator1.Serialize(tag);
            Variable2.Serialize(tag);
            Operator2.Serialize(tag);
            Variable3.Serialize(tag);
        }
        public void Deserialize(string tag)
        {
            Variable1.Deserialize(tag);
            Operator1.Deserialize(tag);
            Variable2.Deserialize(tag);
            Operator2.Deserialize(tag);
            Variable3.Deserialize(tag);
        }
    }
}
