/*
 * Runs TableExporter.Save on two changed parameters of one device and reads the output back,
 * either as CSV bytes or as an OpenXML workbook. The file extension chooses the format. An
 * extension it does not know gives an error result rather than an exception.
 */
using System.IO;
using System.Linq;
using System.Text;
using Configurator.Exporter;
using Configurator.Exporter.Data;
using DocumentFormat.OpenXml.Packaging;
using DocumentFormat.OpenXml.Spreadsheet;
using Xunit;

namespace Libraries.Tests.ConfiguratorTests
{
    public class ExporterTests
    {
        /// <summary>
        /// Both rows share one device string, so each export shows a single device heading followed
        /// by two parameter rows.
        /// </summary>
        private static readonly ExportData Changed = new ExportData(new IChangedParam[]
        {
            new ChangedParam("ПЧВ1,2, Адрес: 1", "1-20", "Мощность двигателя", "7.5", "5.5"),
            new ChangedParam("ПЧВ1,2, Адрес: 1", "3-41", "Время разгона", "10", "12"),
        });

        private static string TempFile(string ext) => Path.Combine(Path.GetTempPath(), Path.GetRandomFileName() + ext);

        [Fact]
        public void SavesChangedParamsAsUtf8Csv()
        {
            var path = TempFile(".csv");
            var result = TableExporter.Save(path, Changed);

            var bytes = File.ReadAllBytes(path);
            Assert.False(result.IsError);
            // These three bytes are the UTF-8 byte order mark, and the text is decoded from just
            // after them.
            Assert.Equal(new byte[] { 0xEF, 0xBB, 0xBF }, bytes.Take(3));
            // Fields are split by ';', which lets the device name keep its commas unquoted. The
            // heading line is padded out to four columns. Splitting on both line endings and
            // dropping empty entries keeps the check independent of the newline used.
            Assert.Equal(new[] { "ПЧВ1,2, Адрес: 1;;;", "1-20;Мощность двигателя;7.5;5.5", "3-41;Время разгона;10;12" },
                Encoding.UTF8.GetString(bytes, 3, bytes.Length - 3).Split(new[] { "\r\n", "\n" }, System.StringSplitOptions.RemoveEmptyEntries));
        }

        [Fact]
        public void SavesChangedParamsAsProtectedXlsx()
        {
            var path = TempFile(".xlsx");
            var result = TableExporter.Save(path, Changed);

            Assert.False(result.IsError);
            using (var doc = SpreadsheetDocument.Open(path, false))
            {
                var sheet = doc.WorkbookPart.WorksheetParts.Single().Worksheet;
                // Row 0 is a heading with "Дата и время" in its first cell, row 1 holds the device
                // name alone, and rows 2 and 3 hold the parameters.
                var rows = sheet.Descendants<Row>().Select(r => r.Elements<Cell>().Select(c => c.CellValue.Text).ToArray()).ToList();
                Assert.Equal("Дата и время", rows[0][0]);
                Assert.Equal(new[] { "ПЧВ1,2, Адрес: 1" }, rows[1]);
                Assert.Equal(new[] { "3-41", "Время разгона", "10", "12" }, rows[3]);
                Assert.NotNull(sheet.GetFirstChild<SheetProtection>());
            }
        }

        [Fact]
        public void RefusesAnUnknownExtension()
        {
            // The upper-case extension is refused, so extension matching is case-sensitive.
            Assert.Equal(DALError.FileExtensionError, TableExporter.Save(TempFile(".XLSX"), Changed).ErrorCode);
        }
    }
}
