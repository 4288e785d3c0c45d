/*
 * Extension test that picks out one parameter element of the device XML. The element must have
 * child nodes, the number attribute "2.07" and one exact name attribute.
 */
using System.Windows;
using System.Windows.Controls;
using System.Xml;

namespace Configurator.Helpers
{
    public static class AdaptationHelper
    {
        public static bool CheckIsAdaptationParameter(this XmlElement item)
        {
            // Childless elements are rejected before any attribute is compared.
            if (item.ChildNodes.Count == 0)
            {
                return false;
            }

            if (item.GetAttribute("number") == "2.07" && item.GetAttribute("name") == "Тип автоподстройки электродвигателя")
            {
                return true;
            }

           
            return false;
        }
    }
}
