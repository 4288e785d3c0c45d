/*
 * An integer property bound to an XML item that also carries the ItemValue choices for a combo
 * box; the setter raises a change notification only when a different array reference is assigned,
 * and the constructor sets the choices through that setter.
 */
using Configurator;
using FvcLcpLib.Common;
using modernFVC.Common;
using modernFVC.Models;
using modernFVC.Views;
using System.Windows;

namespace modernFVC.ViewModels
{
    public class XmlPropertyCombo : XmlProperty<int>
    {
        private ItemValue[] items;

        public ItemValue[] Items
        {
            get => items;
            set
            {
                if (Equals(items, value))
                {
                    return;
                }
                items = value;
                OnPropertyChanged(nameof(Items));
            }
        }

        public XmlPropertyCombo(ItemValue[] items)
        {
            Items = items;
        }
    }
}
