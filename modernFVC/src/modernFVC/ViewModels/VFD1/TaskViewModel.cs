using Configurator;

namespace modernFVC.ViewModels.VFD1
{
    /// <summary>
    /// Reference page of the VFD1 drives: the frequency reference channel X (0.03), which the
    /// remote-control and PID pages of the VFD1 also name, offered as the choices the device map
    /// gives it.
    /// </summary>
    public class TaskViewModel : ViewModels.TaskViewModel
    {
        public TaskViewModel(Device cfg, UiThread uiThread) : base(cfg, uiThread)
        {
        }

        protected override string[] TaskNumbers => new[] { "0.03" };
    }
}
