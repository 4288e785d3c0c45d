/*
 * Holds one comparator's settings: an int operand, an int operator and a double compare value.
 * Each of the three is an XmlProperty that reads and writes itself under the tag it is given.
 */
namespace modernFVC.Common.PLC
{
    public class Comparator : ILogic
    {
        public int Number { get; set; }
        public int EventId { get; set; } = -1;
        public int ActionId { get; set; } = -1;

        public ViewModels.XmlProperty<int> Operand { get; set; }
        public ViewModels.XmlProperty<int> Operator { get; set; }
        public ViewModels.XmlProperty<double> CompareValue { get; set; }

        /// <summary>
        /// All three properties must be assigned before Serialize or Deserialize runs, and both
        /// methods visit them in the same order; Number and the -1 ids are never written.
        /// </summary>
        public void Serialize(string tag)
        {
            Operand.Serialize(tag);
            Operator.Serialize(tag);
            CompareValue.Serialize(tag);
        }
        public void Deserialize(string tag)
        {
            Operand.Deserialize(tag);
            Operator.Deserialize(tag);
            CompareValue.Deserialize(tag);
        }
    }
}
