using System.Windows;

namespace modernFVC.Common
{
    public static class WindowExtensions
    {
        /// <summary>
        /// Shows the window as a dialog of <paramref name="owner"/>, which is blurred meanwhile. A
        /// null owner (no active window of the program) shows a plain dialog.
        /// </summary>
        public static bool? ShowDialog(this Window window, IBlurEffected owner)
        {
            if (owner == null)
                return window.ShowDialog();

            if (owner is Window ownerWindow && ownerWindow != window)
                window.Owner = ownerWindow;
            owner.EnableBlur(5);
            try
            {
                return window.ShowDialog();
            }
            finally
            {
                owner.DisableBlur();
            }
        }
    }
}
