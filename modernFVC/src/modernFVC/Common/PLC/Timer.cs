/*
 * Holds a timer with a double TimeOut, which is the only value passed the tag when it is
 * serialized. EventId and ActionId default to -1.
 */
namespace modernFVC.Common.PLC
{
    public class Timer : ILogic
    {
        public int Number { get; set; }
        public int EventId { get; set; } = -1;
        public int ActionId { get; set; } = -1;
        public ViewModels.XmlProperty<double> TimeOut { get; set; }

        public void Serialize(string tag)
        {
            TimeOut.Serialize(tag);
        }
        public void Deserialize(string tag)
        {
            TimeOut.Deserialize(tag);
        }
    }
}
