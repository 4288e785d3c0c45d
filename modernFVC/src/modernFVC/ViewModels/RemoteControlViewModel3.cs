/*
 * Adapts the base remote-control view model by collapsing the lpo1 element and replacing the
 * AI2Name and DIName captions.
 */
using System.Windows;
using Configurator;

namespace modernFVC.ViewModels
{
    public class RemoteControlViewModel3 : RemoteControlViewModel
    {
        public RemoteControlViewModel3(Device cfg) : base(cfg)
        {
            lpo1Visibility = Visibility.Collapsed;
            AI2Name = "Аналоговый вход 54";
            DIName = "Импульсный вход 29";
        }
    }
}
