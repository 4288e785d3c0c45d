// Stand-in for the maker's update service (written here, not their code). It reads a version file
// from a URL or path (a relative path is taken from the program's folder; <update version="1.2.3.4"
// file="FVC_setup.exe"/>, file relative to it), compares the version with the running program's,
// downloads the newer file and reports it.
using System;
using System.IO;
using System.Net;
using System.Threading;
using System.Windows.Forms;
using System.Xml;

namespace Updater
{
    public class DownloadCompleteArgs : EventArgs
    {
        public string filePath;

        public DownloadCompleteArgs(string filePath)
        {
            this.filePath = filePath;
        }
    }

    public class Updater
    {
        private readonly Uri url;
        private readonly Version version;
        private readonly bool silent;

        public event EventHandler<DownloadCompleteArgs> DownloadComplete;

        /// <param name="silent">true: no report on the console.</param>
        public Updater(string url, Version version, bool silent)
        {
            this.url = new Uri(new Uri(AppDomain.CurrentDomain.BaseDirectory), url);
            this.version = version;
            this.silent = silent;
        }

        /// <summary>
        /// Checks in the background. DownloadComplete is raised on the caller's synchronization
        /// context (after the caller has subscribed) once a newer file is downloaded.
        /// </summary>
        public void CheckUpdate()
        {
            var context = SynchronizationContext.Current;
            new Thread(() =>
            {
                var path = Check();
                if (path == null) return;
                if (context != null) context.Post(_ => OnDownloadComplete(path), null);
                else OnDownloadComplete(path);
            }) { IsBackground = true }.Start();
        }

        private void OnDownloadComplete(string path)
        {
            DownloadComplete?.Invoke(this, new DownloadCompleteArgs(path));
        }

        /// <summary>
        /// Returns the downloaded file when the version file names a newer version, otherwise null
        /// (also when the version file cannot be read).
        /// </summary>
        public string Check()
        {
            try
            {
                using (var web = new WebClient())
                {
                    var doc = new XmlDocument();
                    doc.LoadXml(web.DownloadString(url));
                    var newVersion = new Version(doc.DocumentElement.GetAttribute("version"));
                    if (newVersion <= version)
                    {
                        Report("Обновлений нет (" + version + ")");
                        return null;
                    }
                    var file = new Uri(url, doc.DocumentElement.GetAttribute("file"));
                    var path = Path.Combine(Path.GetTempPath(), Path.GetFileName(file.LocalPath));
                    web.DownloadFile(file, path);
                    Report("Новая версия " + newVersion + " загружена: " + path);
                    return path;
                }
            }
            catch (Exception ex)
            {
                Report("Проверка обновления не удалась: " + ex.Message);
                return null;
            }
        }

        private void Report(string text)
        {
            if (!silent) Console.WriteLine(text);
        }
    }

    internal static class Program
    {
        /// <summary>Arguments: version file URL or path, the program's version, the program's file.</summary>
        private static int Main(string[] args)
        {
            if (args.Length < 3)
            {
                Console.WriteLine("Updater <version file URL> <version> <program file>");
                return 2;
            }
            var path = new Updater(args[0], new Version(args[1]), false).Check();
            if (path != null)
                MessageBox.Show("Для " + Path.GetFileName(args[2]) + " загружено обновление:\n" + path, "Обновление");
            return 0;
        }
    }
}
