using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml;
using Configurator.Exporter;
using Configurator.Exporter.Data;

namespace modernFVC.Common
{
    /// <summary>
    /// The head of a changed-parameters report of one device.
    /// </summary>
    public class ReportHeader
    {
        public DateTime Moment { get; set; }
        public int Address { get; set; }
        public string Model { get; set; }
        public string Firmware { get; set; }
        public string Comment { get; set; }
    }

    /// <summary>
    /// One changed parameter of a report.
    /// </summary>
    public class ReportRow
    {
        public string Number { get; set; }
        public string Name { get; set; }
        public string Setup1 { get; set; }
        public string Setup2 { get; set; }
        public string Default { get; set; }
        public string Description { get; set; }
    }

    /// <summary>
    /// Writes a device's report through the library's TableExporter: the header becomes the
    /// table's group line, the rows its parameter lines (number, name, setup 1, setup 2).
    /// </summary>
    public static class ParamsReport
    {
        public static string FileName(ReportHeader header, string format)
        {
            return $"{header.Model}_{header.Address}_{header.Moment:yyyyMMdd_HHmmss}.{format}";
        }

        public static void WriteCsv(string path, ReportHeader header, List<ReportRow> rows)
        {
            Save(path, header, rows);
        }

        public static void WriteXlsx(string path, ReportHeader header, List<ReportRow> rows)
        {
            Save(path, header, rows);
        }

        private static void Save(string path, ReportHeader header, List<ReportRow> rows)
        {
            var title = $"{header.Model}, Адрес: {header.Address}, ПО: {header.Firmware}, {header.Comment}, {header.Moment:dd.MM.yyyy HH:mm}";
            var data = rows.Select(r => (IChangedParam)new ChangedParam(title, r.Number, r.Name, r.Setup1, r.Setup2));
            var result = TableExporter.Save(path, new ExportData(data.ToList()));
            if (result.IsError)
            {
                throw new IOException(result.Message);
            }
        }
    }

    public static class ParamsReportSource
    {
        /// <summary>
        /// The value read from the first parameter whose name speaks of a version ("версия"), or
        /// "" when the template has none or it was not read yet.
        /// </summary>
        public static string FindFirmware(XmlDocument settings)
        {
            var item = settings?.SelectNodes("//item[@number]").Cast<XmlElement>()
                .FirstOrDefault(x => x.GetAttribute("name").IndexOf("верси", StringComparison.OrdinalIgnoreCase) >= 0);
            return item?.GetAttribute("read") ?? "";
        }
    }
}
