using System.Windows.Controls;

namespace modernFVC.Controls
{
    /// <summary>
    /// Переключатель вкл./выкл. (режим ПЛК на странице ПЛК): флажок с отметкой IsChecked.
    /// </summary>
    public class ToggleSwitch : CheckBox
    {
    }
}
