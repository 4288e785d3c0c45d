using System.Windows.Controls;

namespace Configurator
{
    /// <summary>
    /// View model contract with a visibility flag plus init, read and write steps.
    /// </summary>
    public interface IViewModel
    {
        bool Visible { get; set; }
        void Init();
        void Read();
        void Write();

    }
}
