/*
 * Writes export data as semicolon-separated text to a file, to a caller's stream or to a caller's
 * StreamWriter. Every write path first validates the data and then applies any configuration
 * overrides in InnerExport. Prepare then groups the parameters into pages by GroupHeader, and
 * FillData renders them. The file path depends on the state held in fileStream: Open creates the
 * file, and Export writes it and closes it, so each file export needs a fresh Open, which
 * Write(path) performs itself. Results are DALResult values that carry a byte count on success or
 * a DALError code and message, and exceptions are caught and converted rather than thrown.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using Configurator.Exporter;
using Configurator.Exporter.Data;
using Jalmenex.Base;
using Jalmenex.Base.Extensions;
using DateTime = System.DateTime;
using Path = System.IO.Path;
using Text = System.Text.Encoding;
using File = System.IO.File;

namespace Configurator.Exporter
{
    /// <summary>
    /// Instances keep state between calls: precision, header flag, channel limit and the open
    /// stream all persist, and any configuration passed to a write overwrites the first three.
    /// </summary>
    public class CsvExporter : ICsvExporter, ITextExporter<IExportData>, IBaseExporter<IExportData>
    {
        public enum OptimizeMode
        {
            None = 0,
            OptLine = 1,
            OptAll = 2,
            OptBySize = 3
        }

        public const string FileExt = "csv";

        /// <summary>
        /// Расширение типа файла ".csv"
        /// </summary>
        public static string Ext => string.Format(".{0}", FileExt);
        /// <summary>
        /// Максимальное число каналов на странице ( Дефолт: 32 )
        /// </summary>
        public int MaxChannelCount { get; private set; } = 32;

        /// <summary>
        /// Число знаков после запятой ( Дефолт: 3, Any: -1 )
        /// </summary>
        public int Precision { get; private set; } = 3;

        /// <summary>
        /// Наличие шапки ( Дефолт: Да )
        /// </summary>
        public bool IsHeader { get; private set; } = true;

        /// <summary>
        /// Null means closed. Open assigns this field, Close and a successful Export reset it, and
        /// IsClosed reads nothing else.
        /// </summary>
        private FileStream fileStream;
        public OptimizeMode OptMode { get; set; } = OptimizeMode.None;

        public CsvExporter(int precision = 3, bool isHeader = true, int maxChannelCount = 32)
        {
            Precision = precision;
            IsHeader = isHeader;
            MaxChannelCount = maxChannelCount;
        }

        /// <summary>
        /// Creates or truncates the file at once through Open. An open failure is not thrown; it
        /// leaves fileStream null, so a later Export returns CsvIsClosed.
        /// </summary>
        public CsvExporter(string path, int precision = 3, bool isHeader = true, int maxChannelCount = 32)
        {
            Precision = precision;
            IsHeader = isHeader;
            MaxChannelCount = maxChannelCount;
            Open(path);
        }

        // --- ITextExporter ---
        public string FileName { get; set; }
        public string Type => FileExt;
        public bool IsClosed()
        {
            return fileStream == null;
        }
        public Result<bool, DALError> Open(string path = null)
        {
            try
            {
                // A null or empty path keeps the previous FileName, so a reopen rewrites the same
                // file. If no name was ever set, File.Create throws and the catch returns
                // CsvOpenError.
                if (!string.IsNullOrEmpty(path))
                {
                    // Only a missing extension is added: "report" becomes "report.csv", while
                    // "report.txt" is kept as is.
                    if (Path.HasExtension(path))
                    {
                        FileName = path;
                    }
                    else
                    {
                        FileName = string.Format("{0}.{1}", path, Type);
                    }
                }
                // File.Create replaces any existing file at that path with an empty one.
                fileStream = File.Create(FileName);

                return new Result<bool, DALError>(true);
            }
            catch (Exception ex)
            {
                return new Result<bool, DALError>(DALError.CsvOpenError, ex.Message);
            }
        }

        public Result<bool, DALError> Close()
        {
            // Repeat calls find null and still report success.
            if (fileStream != null)
            {
                fileStream.Close();
                fileStream = null;
            }
            return new Result<bool, DALError>(true);
        }

        // Работа с Данными
        public DALResult Export(IExportData data, IExportConf conf = null)
        {
            try
            {
                if (data == null || !data.IsValid)
                {
                    return new DALResult(DALError.CsvWriteIncorrectDataError, "Данные на запись в файл не корректны");
                }

                if (IsClosed())
                {
                    return new DALResult(DALError.CsvIsClosed, "Файл не открыт");
                }

                // Disposing the writer also closes fileStream, so the text is on disk before the
                // file length is read below.
                using (StreamWriter sw = new StreamWriter(fileStream, Text.UTF8))
                {
                    var result = InnerExport(sw, data, conf);
                    if (result.IsError)
                    {
                        return result;
                    }
                }

                // Sets fileStream to null, so the exporter must be opened again before another
                // Export.
                Close();

                FileInfo fileInfo = new FileInfo(FileName);
                if (!fileInfo.Exists)
                {
                    // -1 reports a file that no longer exists after writing; otherwise the result
                    // is the file size in bytes.
                    return new DALResult(-1);
                }

                return new DALResult((int)fileInfo.Length);
            }
            catch (Exception ex)
            {
                Close();
                return new DALResult(DALError.CsvWriteError, ex.Message);
            }
        }

        public DALResult Write(string path, IExportData data, IExportConf conf = null)
        {
            try
            {
                if (data == null || !data.IsValid)
                {
                    return new DALResult(DALError.CsvWriteIncorrectDataError, "Данные на запись в файл не корректны");
                }

                // Opening here makes Write(path) the one-call way to export: it sets FileName,
                // creates the file and lets Export close it.
                var openResult = Open(path);

                if (openResult.IsError)
                {
                    // The open error is re-wrapped so callers always receive a DALResult.
                    return new DALResult(openResult.Error.Code, openResult.Error.Message);
                }
                return Export(data, conf);
            }
            catch (Exception ex)
            {
                Close();
                return new DALResult(DALError.CsvWriteError, ex.Message);
            }
        }

        public DALResult Write(Stream stream, IExportData data, IExportConf conf = null)
        {
            try
            {
                if (data == null || !data.IsValid)
                {
                    return new DALResult(DALError.CsvWriteIncorrectDataError, "Данные на запись в файл не корректны");
                }
                if (string.IsNullOrEmpty(FileName))
                {
                    // This only gives FileName a default value; no file is created on this path.
                    FileName = "data." + Type;
                }
                // The writer is flushed but not disposed, so the caller's stream stays open and
                // remains the caller's to close.
                StreamWriter sw = new StreamWriter(stream, Text.UTF8);
                
                var result = InnerExport(sw, data, conf);
                if (result.IsError)
                {
                    return result;
                }
                sw.Flush();
                // The position after the flush equals the bytes written only when the stream
                // started at 0; for a stream already at offset 100, the result is 100 plus the new
                // bytes.
                return new DALResult((int)sw.BaseStream.Position);
            }
            catch (Exception ex)
            {
                return new DALResult(DALError.CsvWriteError, ex.Message);
            }
        }

        public DALResult Write(StreamWriter sw, IExportData data, IExportConf conf = null)
        {
            try
            {
                if (data == null || !data.IsValid)
                {
                    return new DALResult(DALError.CsvWriteIncorrectDataError, "Данные на запись в файл не корректны");
                }
                if (string.IsNullOrEmpty(FileName))
                {
                    FileName = "data." + Type;
                }
                
                var result = InnerExport(sw, data, conf);
                if (result.IsError)
                {
                    return result;
                }
                sw.Flush();
                // The same position rule as in the Stream overload applies, and the caller keeps
                // ownership of sw.
                return new DALResult((int)sw.BaseStream.Position);
            }
            catch (Exception ex)
            {
                return new DALResult(DALError.CsvWriteError, ex.Message);
            }
        }

        /// <summary>
        /// Passing an ICsvExportConf lets InnerExport also take MaxChannelCount from it.
        /// </summary>
        public DALResult WriteEx(string path, IExportData data, ICsvExportConf conf)
        {
            return Write(path, data, conf);
        }

        public DALResult WriteEx(StreamWriter sw, IExportData data, ICsvExportConf conf)
        {
            return Write(sw, data, conf);
        }

        private DALResult InnerExport(StreamWriter sw, IExportData data, IExportConf conf)
        {
            try
            {
                // тут накладываем переопределения, только если они не нул
                if (conf != null)
                {
                    // Overrides are stored in the properties, so they stay in effect for later
                    // calls on this instance that pass no configuration.
                    Precision = conf.Precision;
                    IsHeader = conf.IsHeader;
                    if (conf is ICsvExportConf confEx)
                    {
                        MaxChannelCount = confEx.MaxChannelCount;
                    }
                }
                
                return Convert(sw, data);
            }
            catch (Exception ex)
            {
                return new DALResult(DALError.CsvWriteError, ex.Message);
            }
        }

        /// <summary>
        /// The 1 is only a success marker; the public write methods return a byte count or file
        /// length instead.
        /// </summary>
        private DALResult Convert(StreamWriter sw, IExportData data)
        {
            var prepared = Prepare(data);
            FillData(sw, prepared);

            return new DALResult(1);
        }

        /// <summary>
        /// Groups parameters into pages by GroupHeader, in order of first appearance: headers A, B,
        /// A yield page A with two items and page B with one. Each page's data is a deferred Where
        /// query that runs over data.Data again whenever it is enumerated. A null GroupHeader makes
        /// the dictionary throw ArgumentNullException, which InnerExport turns into CsvWriteError.
        /// </summary>
        protected internal List<SheetChannel> Prepare(IExportData data)
        {
            List<SheetChannel> ret = new List<SheetChannel>();

            if (data.Data.Any())
            {
                var pages = data.Data.Select((x) => { return x.GroupHeader; }).ToList();
                // Records the page names already added, so a repeated header does not create a
                // second page.
                Dictionary<string, object> addedData = new Dictionary<string, object>();
                foreach (var pageName in pages)
                {
                    if (!addedData.ContainsKey(pageName))
                    {
                        SheetChannel sheetChannel = new SheetChannel()
                        {
                            pageName = pageName,
                            data = data.Data.Where((x) => { return x.GroupHeader == pageName; })
                        };
                        ret.Add(sheetChannel);
                        addedData.Add(pageName, sheetChannel);
                    }
                }
            }

            return ret;
        }


        // ======================================
        // ============= Экспортер ==============
        // ======================================


        protected internal class SheetChannel
        {
            /// <summary>
            /// One output page: the page name and the lazily filtered parameters that belong to it.
            /// </summary>
            internal string pageName;
            internal IEnumerable<IChangedParam> data;
        }

        private class Line
        {
            internal string number;
            internal string errorCode;
            internal string name = " ";
            internal string maxAlarm = " ";
        }

        /// <summary>
        /// Преобразует число типа double в строку ( с учетом числа знаков после запятой )
        /// </summary>
        /// <param name="value">Входное число</param>
        /// <returns>Число представленное в строке</returns>
        private string StringPrecision(double value)
        {
            // Any negative Precision, such as the documented -1, falls back to default ToString
            // formatting with no rounding.
            if (Precision > -1)
            {
                return value.ToPrecisionString(Precision);
            }
            else
            {
                return value.ToString();
            }
        }

        /// <summary>
        /// Записывает данные каналов в поток в формате CSV
        /// </summary>
        /// <param name="sw">Поток для записи</param>
        /// <param name="channelData">Данные, сгруппированные по страницам</param>
        private void FillData(StreamWriter sw, IList<SheetChannel> channelData)
        {
            // Rows and line breaks are collected in memory and written in a single Write call, so
            // the whole text exists in memory at once.
            List<string> rows = new List<string>();
            foreach (var cData in channelData)
            {
                // The page header row is the group name followed by three empty fields, matching
                // the four-column data rows; the ?? guard yields ";;;" for an empty page.
                rows.Add($"{cData.data.FirstOrDefault()?.GroupHeader ?? ""};;;");
                rows.Add(Environment.NewLine);
                foreach (var cd in cData.data)
                {
                    // Fields are joined with semicolons as they are, each in its default string
                    // form.
                    rows.Add($"{cd.Number};{cd.Name};{cd.Setup1};{cd.Setup2}");
                    rows.Add(Environment.NewLine);
                }
            }

            sw.Write(string.Join(string.Empty, rows));
        }
    }
}
