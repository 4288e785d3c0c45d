using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace Configurator
{
    /// <summary>
    /// Writes the text of an unhandled error to a file and words a short message about it for the
    /// user.
    /// </summary>
    public static class CrashLog
    {
        /// <summary>
        /// Writes the text to a new file in the folder (the user's local application data folder
        /// FVC\Crash when null) and returns the file's path.
        /// </summary>
        public static string Write(string folder, string text)
        {
            if (folder == null)
                folder = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "FVC", "Crash");
            Directory.CreateDirectory(folder);
            string file = Path.Combine(folder, "crash_" + DateTime.Now.ToString("yyyyMMdd_HHmmss_fff") + ".txt");
            File.WriteAllText(file, text, Encoding.UTF8);
            return file;
        }

        public static string Format(string where, Exception error, DateTime when, List<KeyValuePair<string, string>> extra)
        {
            var text = new StringBuilder();
            text.AppendLine("Время: " + when.ToString("yyyy-MM-dd HH:mm:ss"));
            text.AppendLine("Где: " + where);
            if (extra != null)
                foreach (var pair in extra)
                    text.AppendLine(pair.Key + ": " + pair.Value);
            text.AppendLine();
            text.AppendLine(error != null ? error.ToString() : "Ошибка без описания");
            return text.ToString();
        }

        public static string UserMessage(string file)
        {
            return "В программе произошла ошибка. Её описание сохранено в файл:\r\n" + file;
        }
    }
}
