using Configurator;

namespace modernFVC.ViewModels.m01
{
    /// <summary>
    /// Reference page of the M01 drives: the frequency reference source (1.02), offered as the
    /// choices the device map gives it, read and written like the other drives' reference sources.
    /// </summary>
    public class TaskViewModel : ViewModels.TaskViewModel
    {
        public TaskViewModel(Device cfg, UiThread uiThread) : base(cfg, uiThread)
        {
        }

        protected override string[] TaskNumbers => new[] { "1.02" };
    }
}
