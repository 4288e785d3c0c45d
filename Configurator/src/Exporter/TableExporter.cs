using System.IO;

namespace Configurator.Exporter
{
    public class TableExporter
    {
        /// <summary>
        /// Все виды экспортеров
        /// </summary>
        private TableExporter()
        {
        }

        /// <summary> Сохранить данные в файл csv или в файл excel </summary>
        public static DALResult Save(string path, IExportData data)
        {
            // 1. Сохраняем файл в формате excel
            if (Path.GetExtension(path) == ExcelExporter.Ext)
            {
                // The choice of exporter is made only by exact, case-sensitive comparison of the
                // extension, so a path whose extension differs in letter case falls through to the
                // error result.
                var excelExporter = new ExcelExporter(false, true, true);
                return excelExporter.WriteEx(path, data, new ExcelExportConf("123", isOnePage: true));
            }
            
            // 2. Сохраняем файл в формате csv
            if (Path.GetExtension(path) == CsvExporter.Ext)
            {
                // These constructor values repeat the CsvExportConf defaults passed just below;
                // change both together to keep them in step.
                var csvExporter = new CsvExporter(3, true, 32);
                return csvExporter.WriteEx(path, data, new CsvExportConf());
            }

            // 3. Ничего не сделали, ошибка!
            return new DALResult(DALError.FileExtensionError, "Не корректное расширение файла");
        }
    }
}
