/*
 * Shows a borderless, topmost splash window centred on screen through one lazily created shared
 * instance. SetBackgroundImage sizes the window to the image, BeginDisplay shows and paints it at
 * once, and EndDisplay closes it.
 */
using System.Drawing;
using System.Windows.Forms;

namespace splashscreen
{
    /// <summary>The splash window shown while the program starts.</summary>
    public class SplashScreen : Form
    {
        private static SplashScreen instance;

        public static SplashScreen Instance => instance ?? (instance = new SplashScreen());

        private SplashScreen()
        {
            FormBorderStyle = FormBorderStyle.None;
            StartPosition = FormStartPosition.CenterScreen;
            ShowInTaskbar = false;
            TopMost = true;
        }

        public static void SetBackgroundImage(Image image)
        {
            Instance.BackgroundImage = image;
            // The image must not be null, since its size becomes the client size.
            Instance.ClientSize = image.Size;
        }

        public static void BeginDisplay()
        {
            Instance.Show();
            // DoEvents processes the pending show messages and Refresh forces an immediate paint,
            // so the window appears drawn even if this thread stays busy after the call.
            Application.DoEvents();
            Instance.Refresh();
        }

        public static void EndDisplay()
        {
            Instance.Close();
        }
    }
}
