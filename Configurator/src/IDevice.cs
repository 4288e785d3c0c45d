/*
 * Contract for a device that exposes its views, takes them through InitViews, closes them and
 * tracks the selected one by index.
 */
using System.Windows;
using System.Windows.Controls;

namespace Configurator
{
    public interface IDevice
    {
        IView[] Views { get; }
        void CloseViews();
        void InitViews(IView[] views);
        int SelectedViewIndex { get; set; }
    }
}
