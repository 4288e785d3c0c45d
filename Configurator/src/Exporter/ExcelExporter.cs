/*
 * Builds an .xlsx workbook from IExportData with the Open XML SDK, writing either to a file
 * created by Open or to a caller's stream through Write. Export applies any IExcelExportConf
 * settings and validates the data. InnerExport then creates the workbook part, an optional
 * stylesheet and a protection password hash, and Convert groups the items by GroupHeader and
 * writes their rows into one sheet or several. The doc field carries the open package between
 * these calls: Open or Write(Stream) must set it before Export, and Export closes it once
 * InnerExport has run. Row builders choose cell formats by counting back from the end of
 * CellFormats, which ties them to the order in which CreateStyle appends formats.
 */
using Analytics;
using Configurator.Exporter.Data;
using DocumentFormat.OpenXml;
using DocumentFormat.OpenXml.Packaging;
using DocumentFormat.OpenXml.Spreadsheet;
using Jalmenex.Base;
using Jalmenex.Base.Extensions;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using Color = DocumentFormat.OpenXml.Spreadsheet.Color;
using Column = DocumentFormat.OpenXml.Spreadsheet.Column;
using Columns = DocumentFormat.OpenXml.Spreadsheet.Columns;
using Font = DocumentFormat.OpenXml.Spreadsheet.Font;
using OxP = DocumentFormat.OpenXml.Packaging;
using OxS = DocumentFormat.OpenXml.Spreadsheet;

namespace Configurator.Exporter
{
    /// <summary>
    /// Each instance writes one document per Open or Write call, because Export disposes doc and
    /// sets it to null.
    /// </summary>
    public class ExcelExporter : IExcelExporter<IExportData>
    {
        /// <summary>
        /// Extension without the dot; Type returns it and Open and Write append it as "." + FileExt
        /// when a path has none.
        /// </summary>
        public const string FileExt = "xlsx";

        public static string Ext => $".{FileExt}";

        public bool IsHeader { get; private set; }
        public bool IsTest { get; private set; }
        /// <summary>
        /// Protection is on after either constructor and can be changed only by an IExcelExportConf
        /// passed to Export.
        /// </summary>
        public bool IsProtect { get; private set; }
        public bool IsStyle { get; private set; }
        public bool OnePage { get; private set; }
        /// <summary>
        /// Stays null until an IExcelExportConf supplies it; InnerExport then hashes a built-in
        /// default string in its place.
        /// </summary>
        public string Password { get; private set; }

        public bool IsFirstInfoPageVisible { get; set; }

        public ExcelExporter(bool isFirstInfoPage = false, bool isHeader = true, bool isStyle = true)
        {
            IsFirstInfoPageVisible = isFirstInfoPage;
            IsHeader = isHeader;
            IsProtect = true;
            IsStyle = isStyle;
            IsTest = false;
        }

        /// <summary>
        /// Same defaults as the other constructor, then creates the package at path at once; Open's
        /// Result is not checked here, so a failed open appears later as ExcelIsClosed from Export.
        /// </summary>
        public ExcelExporter(string path, bool isFirstInfoPage = false, bool isHeader = true, bool isStyle = true)
        {
            IsFirstInfoPageVisible = isFirstInfoPage;
            IsHeader = isHeader;
            IsProtect = true;
            IsStyle = isStyle;
            IsTest = false;
            Open(path);
        }

        public string FileName { get; set; }

        public string Type => FileExt;

        /// <summary>
        /// doc is null before Open, after Close, and after an Open whose Create call threw.
        /// </summary>
        public bool IsClosed() => doc == null;

        public Result<bool, DALError> Open(string path = null)
        {
            try
            {
                // A path that already has an extension is kept as is, so "report" becomes
                // "report.xlsx" but "report.txt" stays "report.txt".
                FileName = Path.HasExtension(path) ? path : $"{path}.{Type}"; // Путь + расширение
                doc = OxP.SpreadsheetDocument.Create(FileName, SpreadsheetDocumentType.Workbook); // Заготовка редактируемого документа
                return new Result<bool, DALError>(true);
            }
            catch (Exception exc)
            {
                // If Create throws, doc is not assigned, although FileName has already been
                // updated.
                return new Result<bool, DALError>(DALError.ExcelOpenError, exc.Message);
            }
        }

        /// <summary>
        /// Calling this more than once is harmless. Disposing the package is what writes it out,
        /// which is why Export reads the file length only after this call.
        /// </summary>
        public Result<bool, DALError> Close()
        {
            if (doc != null)
            {
                doc.Dispose();
                doc = null;
            }
            return new Result<bool, DALError>(true);
        }

        /// <summary>
        /// Returns the written size in bytes as a DALResult on success, or a DALError with a
        /// message; every exception becomes ExcelWriteError.
        /// </summary>
        public DALResult Export(IExportData data, IExportConf conf = null)
        {
            try
            {
                // Settings are copied onto the instance before validation, so they persist even if
                // the data is then rejected.
                if (conf is IExcelExportConf)
                {
                    var eConf = conf as IExcelExportConf;
                    Password = eConf.Password;
                    IsProtect = eConf.IsProtect;
                    IsStyle = eConf.IsStyle;
                    OnePage = eConf.OnePage;
                }

                // These early returns leave doc open; Write(path) closes it in its finally block.
                if (data == null || !data.IsValid) return new DALResult(DALError.DataError, "Не корректные данные");
                if (IsClosed()) // Не был вызван Open() или не было передано имя для записи
                    return new DALResult(DALError.ExcelIsClosed, "Файл не открыт");

                DALResult result = InnerExport(data, conf);
                if (result.IsError)
                {
                    Close();
                    return result;
                }

                // Must come before the FileInfo check, because the file only holds its full
                // content after the package is disposed.
                Close(); // Закрытие doc и завершение рабочего процесса

                var fInfo = new FileInfo(FileName);
                if (!fInfo.Exists) return new DALResult(-1); //Файл не существует или другая ошибка доступа

                // Length is cast to int and becomes the result value, e.g. 8 192 for an 8 KB
                // workbook.
                return new DALResult((int)fInfo.Length); //Количество байт успешно записанного файла
            }

            catch (Exception exc)
            {
                return new DALResult(DALError.ExcelWriteError, exc.Message);
            }

        }

        /// <summary>
        /// Builds the workbook in memory first, so the target file is created only when the
        /// in-memory export succeeded; a failed export never touches path.
        /// </summary>
        public DALResult Write(string path, IExportData data, IExportConf conf = null)
        {
            try
            {
                using (var ms = new MemoryStream())
                {
                    var result = Write(ms, data, conf);
                    if (result.IsError) return result;

                    // FileName is reset here after the export, so any name used during the export
                    // is replaced by the real target path.
                    FileName = Path.HasExtension(path) ? path : $"{path}.{Type}"; // Путь + расширение
                    ms.SaveFile(FileName, FileMode.Create);

                    return result;
                }
            }
            catch (Exception exc)
            {
                return new DALResult(DALError.ExcelWriteError, exc.Message);
            }
            finally
            {
                // Runs on every exit, including the error returns and exceptions.
                Close();
            }
        }

        /// <summary>
        /// Does not need Open: the package is created directly over the caller's stream.
        /// </summary>
        public DALResult Write(Stream stream, IExportData data, IExportConf conf = null)
        {
            try
            {
                // Gives Export a FileName for its FileInfo check when no path was ever set.
                if (string.IsNullOrEmpty(FileName)) FileName = "data." + Type;
                doc = OxP.SpreadsheetDocument.Create(stream, SpreadsheetDocumentType.Workbook); //  Объект создается в памяти - не будет обратной связи

                var result = Export(data, conf);
                if (result.IsError) return result;

                stream.Flush();
                // The stream position after the write is taken as the byte count and cast to int.
                var n = (int)stream.Position; //  Количество байт успешно записанного документа
                return new DALResult(n);
            }
            catch (Exception exc)
            {
                return new DALResult(DALError.ExcelWriteError, exc.Message);
            }
        }

        // Метод для выгрузки экспериментальных данных с конфигурацией печатаемого отчета
        public DALResult WriteEx(string path, IExportData data, IExcelExportConf conf)
        {
            // Same as Write with a path; the IExcelExportConf type only narrows the argument whose
            // Password, IsProtect, IsStyle and OnePage Export reads.
            return Write(path, data, conf);
        }

        // Метод для выгрузки экспериментальных данных с конфигурацией печатаемого отчета в поток stream
        public DALResult WriteEx(Stream stream, IExportData data, IExcelExportConf conf)
        {
            return Write(stream, data, conf);
        }

        #region OpenXML implementation

        /// <summary>
        /// Shared by Open, Write, Export and the OpenXML helpers; null means no package is open.
        /// </summary>
        protected internal OxP.SpreadsheetDocument doc;

        /// <summary>
        /// Builds the whole workbook into doc; returns DALResult(1) from Convert on success and
        /// turns any exception into ExcelWriteError.
        /// </summary>
        private DALResult InnerExport(IExportData data, IExportConf conf)
        {
            try
            {
                if (conf != null)
                {
                    // Any config, not only an Excel one, overrides IsHeader.
                    IsHeader = conf.IsHeader;
                }

                // Add a WorkbookPart to the document.  Создание виртуального книжного листа
                OxP.WorkbookPart workbookPart = doc.AddWorkbookPart();
                // The Workbook element must exist before Sheets can be appended to it.
                workbookPart.Workbook = new OxS.Workbook();

                // Add Sheets to the Workbook.  Создание коллекции Sheets
                OxS.Sheets sheets = workbookPart.Workbook.AppendChild(new OxS.Sheets());

                // Переводим включенный пароль к Hex-представлению
                var hexConvertedPassword = HexPasswordConversion(Password ?? "SHEET_PASSWORD_PLACEHOLDER");
                // Null when IsStyle is false; every row builder then writes cells without a
                // StyleIndex.
                OxP.WorkbookStylesPart stylesPart = CreateStyle(workbookPart);

                return Convert(workbookPart, sheets, hexConvertedPassword, stylesPart, data); // if ok: return new DALResult(1);
            }
            catch (Exception exc)
            {
                return new DALResult(DALError.ExcelWriteError, exc.Message);
            }
        }

        /// <summary>
        /// Requires the workbook part to exist already, since it adds its styles part through
        /// doc.WorkbookPart. It returns null when styling is off.
        /// </summary>
        protected internal OxP.WorkbookStylesPart CreateStyle(OxP.WorkbookPart workbookPart)
        {
            if (!IsStyle)
            {
                return null;
            }
            //  Fonts Stylesheet.
            var stylesPart = doc.WorkbookPart.AddNewPart<WorkbookStylesPart>();
            stylesPart.Stylesheet = new Stylesheet() { NumberingFormats = new NumberingFormats() };
            // Следующие NumberingFormat ОБЯЗАТЕЛЬНО должна быть задана до NumberingFormat.Save()
            OxS.NumberingFormat nFormatDt = new OxS.NumberingFormat { NumberFormatId = 164, FormatCode = "hh:mm:ss" };
            // Custom number format ids start at 164 because lower ids are built in; 164 shows time
            // as hh:mm:ss and 165 shows an integer with thousands separators.
            stylesPart.Stylesheet.NumberingFormats.Append(nFormatDt);
            OxS.NumberingFormat nFormatNum = new OxS.NumberingFormat { NumberFormatId = 165, FormatCode = "#,##0" };
            stylesPart.Stylesheet.NumberingFormats.Append(nFormatNum);

            // Save writes the stylesheet into its part; it is repeated after each section so the
            // part stays in step as the stylesheet grows.
            stylesPart.Stylesheet.Save();

            //  Fonts 
            stylesPart.Stylesheet.Fonts = new Fonts();
            var font1 = new Font(new Bold(), new FontSize() { Val = 11 }, new Color() { Rgb = new HexBinaryValue() { Value = "000000" } },
                                    new FontName { Val = "Calibri" });
            var font2 = new Font(new FontSize() { Val = 11 }, new Color() { Rgb = new HexBinaryValue() { Value = "000000" } },
                                    new FontName { Val = "Calibri" });

            stylesPart.Stylesheet.Fonts.Append(font1);
            stylesPart.Stylesheet.Fonts.Append(font2);

            stylesPart.Stylesheet.Save();
            // -------- Fonts end

            //  Fills
            stylesPart.Stylesheet.Fills = new Fills();
            // The only fill, so FillId 0 in every cell format below refers to it.
            var fill1 = new Fill() { PatternFill = new PatternFill() };
            stylesPart.Stylesheet.Fills.Append(fill1);

            stylesPart.Stylesheet.Save();
            // -------- Fills end

            //  Borders
            stylesPart.Stylesheet.Borders = new Borders();
            // The only border, referenced as BorderId 0.
            var border1 = new Border();
            stylesPart.Stylesheet.Borders.Append(border1);
            // -------- Borders end

            //  CellStyleFormats
            stylesPart.Stylesheet.CellStyleFormats = new CellStyleFormats();
            // Both font ids depend on font1 (bold) being appended before font2 (regular):
            // regularFontId = 1 and boldFontId = 0. Reordering the fonts or the formats silently
            // changes which rows are bold.
            UInt32Value regularFontId = System.Convert.ToUInt32(stylesPart.Stylesheet.Fonts.ChildElements.Count - 1);
            UInt32Value boldFontId = System.Convert.ToUInt32(stylesPart.Stylesheet.Fonts.ChildElements.Count - 2);

            // Uses time format 164 with the regular font.
            var cellStyFormatDate = new CellFormat()
            {
                NumberFormatId = 164,
                FontId = regularFontId,
                FillId = 0,
                BorderId = 0,
                ApplyFont = true, //  применить (наследовать) стиль
                ApplyNumberFormat = true //  применить (наследовать) стиль
            };
            var cellStyFormatNum = new CellFormat()
            {
                NumberFormatId = 165,
                FontId = regularFontId,
                FillId = 0,
                BorderId = 0,
                ApplyFont = true, //  применить (наследовать) стиль
                ApplyNumberFormat = true //  применить (наследовать) стиль
            };
            // NumberFormatId 0 is the built-in General format; only the font differs from the
            // regular format.
            var cellStyFormatBold = new CellFormat()
            {
                NumberFormatId = 0,
                FontId = boldFontId,   //Bold
                FillId = 0,
                BorderId = 0,
                ApplyFont = true, //  применить (наследовать) стиль
            };
            // No number format is set, so only the regular font is applied.
            var cellStyFormatRegular = new CellFormat()
            {
                FontId = regularFontId,
                FillId = 0,
                BorderId = 0,
                ApplyFont = true, //  применить (наследовать) стиль
            };
            //Append to CellStyleFormats 
            stylesPart.Stylesheet.CellStyleFormats.Append(cellStyFormatDate);
            stylesPart.Stylesheet.CellStyleFormats.Append(cellStyFormatNum);
            stylesPart.Stylesheet.CellStyleFormats.Append(cellStyFormatBold);
            stylesPart.Stylesheet.CellStyleFormats.Append(cellStyFormatRegular);

            stylesPart.Stylesheet.Save();
            // -------- CellStyleFormats end

            //  CellFormats == CellStyleFormats
            stylesPart.Stylesheet.CellFormats = new CellFormats();
            // Clones are used because an element already placed in CellStyleFormats cannot take a
            // second parent. A cell's StyleIndex points into CellFormats, so this order sets index
            // 0 date, 1 number, 2 bold and 3 regular for the Count - 2 and Count - 1 lookups in
            // the row builders.
            stylesPart.Stylesheet.CellFormats.Append(cellStyFormatDate.CloneNode(true));
            stylesPart.Stylesheet.CellFormats.Append(cellStyFormatNum.CloneNode(true));
            stylesPart.Stylesheet.CellFormats.Append(cellStyFormatBold.CloneNode(true));
            stylesPart.Stylesheet.CellFormats.Append(cellStyFormatRegular.CloneNode(true));

            stylesPart.Stylesheet.Save();
            // -------- CellFormats end

            //  CellStyles 
            stylesPart.Stylesheet.CellStyles = new CellStyles();
            // FormatId 0 points to the first CellStyleFormats entry.
            var cellStyle1 = new DocumentFormat.OpenXml.Spreadsheet.CellStyle()
            {
                Name = "Normal",
                BuiltinId = 0,
                FormatId = 0
            };
            stylesPart.Stylesheet.CellStyles.Append(cellStyle1); // cellStyle1

            stylesPart.Stylesheet.Save();
            // -------- CellStyles end

            //  DifferentialFormats 
            stylesPart.Stylesheet.DifferentialFormats = new DifferentialFormats();
            // Empty collections, written so the stylesheet contains these sections.
            stylesPart.Stylesheet.TableStyles = new TableStyles();
            stylesPart.Stylesheet.Save();
            // -------- DifferentialFormats end

            workbookPart.Workbook.Save();

            return stylesPart;
        }

        /// <summary>
        /// Produces the legacy 16-bit worksheet-protection hash as uppercase hex, which
        /// SheetProtection.Password takes.
        /// </summary>
        protected internal string HexPasswordConversion(string password)
        {
            // Characters outside ASCII are encoded as '?', so they all hash alike.
            byte[] bPassword = Encoding.ASCII.GetBytes(password);

            int tempResult = 0;
            // An empty password skips the loop and returns "0".
            if (bPassword.Length != 0)
            {
                //#  we work with extended passwords
                var i = bPassword.Length;
                // Bytes are processed from the last to the first.
                while (i-- > 0)
                {
                    // Rotates the value left by one bit within 15 bits: bit 14 moves to bit 0 and
                    // everything else shifts up.
                    tempResult = ((tempResult >> 14) & 0x0001) | (tempResult << 1 & 0x7fff);
                    tempResult ^= bPassword[i];
                }
                // One more rotation, then the length and the constant are mixed in. Example for
                // "A" (65): the loop gives 0x41, rotation gives 0x82, XOR 1 gives 0x83, XOR 0xCE4B
                // gives 0xCEC8, and the method returns "CEC8".
                tempResult = ((tempResult >> 14) & 0x0001) | (tempResult << 1 & 0x7fff);
                tempResult ^= bPassword.Length;
                tempResult ^= 0x0000ce4b;
            }
            // Hex without leading zeros, uppercased.
            return System.Convert.ToString(tempResult, 16).ToUpperInvariant();
        }

        /// <summary>
        /// Groups the data into sheets, writes them, and returns 1; any exception goes to the catch
        /// in InnerExport.
        /// </summary>
        protected DALResult Convert(OxP.WorkbookPart workbookPart, OxS.Sheets sheets, string hexConvertedPassword, OxP.WorkbookStylesPart stylesPart, IExportData data)
        {
            List<SheetChannel> channelData = Prepare(data);

            FillData(workbookPart, sheets, hexConvertedPassword, stylesPart, channelData);

            return new DALResult(1); //  1 при успешном выполнении выгрузки
        }

        /// <summary>
        /// Returns one SheetChannel per distinct GroupHeader, in the order each header first
        /// appears. For example, headers A, B, A give sheet A with two items and then sheet B with
        /// one.
        /// </summary>
        protected internal List<SheetChannel> Prepare(IExportData data)
        {
            var resultSheets = new List<SheetChannel>();
            // Empty data gives an empty list, so no worksheet is added.
            if (data.Data.Any())
            {
                var gHeaders = data.Data.Select(x => x.GroupHeader).ToList();
                var dicSheetsGData = new Dictionary<string, object>();

                foreach (var pageName in gHeaders)
                {
                    // The dictionary only detects headers already seen; a null header would make
                    // ContainsKey throw.
                    if (dicSheetsGData.ContainsKey(pageName))
                    {
                        continue;
                    }
                    // data is a deferred Where query over data.Data, evaluated again on each
                    // enumeration; it is never empty, because its key came from an item.
                    var sheet = new SheetChannel
                    {
                        pageName = pageName,
                        data = data.Data.Where(x => x.GroupHeader == pageName)
                    };
                    resultSheets.Add(sheet);
                    dicSheetsGData.Add(pageName, sheet);
                }
            }
            return resultSheets;
        }

        /// <summary>
        /// One worksheet's worth of items, or one group block when OnePage is set.
        /// </summary>
        protected internal class SheetChannel
        {
            internal string pageName;

            internal IEnumerable<IChangedParam> data;
        }

        /// <summary>
        /// Column 1 is 16 characters wide and columns 2 to 10 are 48 wide; rows fill at most the
        /// first four columns.
        /// </summary>
        protected Columns GetColumns()
        {
            var columns = new Columns();
            columns.Append(new Column { Min = 1, Max = 1, Width = 16, CustomWidth = true });
            columns.Append(new Column { Min = 2, Max = 4, Width = 48, CustomWidth = true });
            columns.Append(new Column { Min = 5, Max = 7, Width = 48, CustomWidth = true });
            columns.Append(new Column { Min = 8, Max = 10, Width = 48, CustomWidth = true });
            return columns;
        }

        /// <summary>
        /// Adds an empty worksheet with fixed column widths and registers it in Sheets under name,
        /// or under "Sheet" + id when name is empty.
        /// </summary>
        protected internal OxP.WorksheetPart InsertWorksheet(OxP.WorkbookPart workbookPart, OxS.Sheets sheets, string name = null)
        {
            // Добавление WorksheetPart к WorkbookPart.
            var newWorksheetPart = workbookPart.AddNewPart<OxP.WorksheetPart>();
            newWorksheetPart.Worksheet = new OxS.Worksheet();
            Columns columns = GetColumns();
            // Columns is appended before SheetData because the worksheet schema requires cols to
            // come before sheetData.
            newWorksheetPart.Worksheet.Append(columns);

            // Добавление SheetData к Worksheet.
            var sheetData = new OxS.SheetData();
            newWorksheetPart.Worksheet.Append(sheetData);
            newWorksheetPart.Worksheet.Save(); // Обязательное сохранение!!!

            // Добавление Sheet к Sheets, которая содержит заранее определенную коллекцию виртуальны страниц - по аналогии "вкладкам" Excel.
            var relationshipId = workbookPart.GetIdOfPart(newWorksheetPart);

            // Sheet ids start at 1.
            uint sheetId = 1; //  Значение 0, почему-то инициирует ошибку, выставление 1 - устранило ошибку
            if (sheets.Elements<Sheet>().Count() > 0)
            {
                // The next id is one above the current maximum, so sheets with ids 1 and 2 give 3.
                sheetId = sheets.Elements<Sheet>().Select(s => s.SheetId.Value).Max() + 1;
            }
            string sheetName = string.IsNullOrEmpty(name) ? "Sheet" + sheetId : name;

            var sheet = new Sheet() { Id = relationshipId, SheetId = sheetId, Name = sheetName };
            sheets.Append(sheet);
            // The workbook is saved so the new Sheet entry is written to its part.
            workbookPart.Workbook.Save();

            return newWorksheetPart;
        }

        /// <summary>
        /// Writes every group's rows and, when IsProtect is set, protects each worksheet with the
        /// hashed password.
        /// </summary>
        protected internal void FillData(OxP.WorkbookPart workbookPart, OxS.Sheets sheets, string hexConvertedPassword, OxP.WorkbookStylesPart stylesPart, IList<SheetChannel> channelData)
        {
            if (OnePage)
            {
                // Single-sheet mode: a date row, then for each group a header row followed by its
                // items.
                var sheetData = InsertWorksheet(workbookPart, sheets, "Измененные параметры").Worksheet.GetFirstChild<OxS.SheetData>();
                sheetData.Append(ConstructRowData(stylesPart));
                foreach (var item in channelData)
                {
                    // The group's first item supplies the header text; Prepare never yields an
                    // empty group, so this is not null.
                    Row gRow = ConstructRowHeader(item.data.FirstOrDefault(), stylesPart);
                    sheetData.Append(gRow);
                    foreach (var paramData in item.data)
                    {
                        var row = ConstructRow(paramData, stylesPart);
                        sheetData.Append(row);
                    }
                }
            }
            else
            {
                // Multi-sheet mode: each sheet is named after its group header and holds a date
                // row and the items, with no header row.
                foreach (var item in channelData)
                {
                    var worksheet = InsertWorksheet(workbookPart, sheets, item.pageName);
                    var sheetData = worksheet.Worksheet.GetFirstChild<OxS.SheetData>();
                    sheetData.Append(ConstructRowData(stylesPart));
                    foreach (var paramData in item.data)
                    {
                        var row = ConstructRow(paramData, stylesPart);
                        sheetData.Append(row);
                    }
                }
            }
            // Protection is appended after SheetData, which the worksheet schema requires; it
            // covers every worksheet part in the workbook.
            if (IsProtect)
                foreach (var part in workbookPart.WorksheetParts)
                    part.Worksheet.Append(new OxS.SheetProtection { Password = hexConvertedPassword, Sheet = true });
        }

        /// <summary>
        /// The first row of each sheet: a label cell and the current local date and time, both as
        /// text.
        /// </summary>
        private Row ConstructRowData(OxP.WorkbookStylesPart stylesPart)
        {
            var dt = $"{DateTime.Now.ToDateString()} {DateTime.Now.ToLongTimeString()}";
            if (stylesPart == null)
            {
                return new Row(ConstructCell("Дата и время"), ConstructCell(dt));
            }
            // Count - 2 is index 2, the bold format, when CreateStyle has added its four formats.
            uint boldStyleIndex = (uint)(stylesPart.Stylesheet.CellFormats.ChildElements.Count - 2);
            return new Row(ConstructCell("Дата и время", boldStyleIndex), ConstructCell(dt, boldStyleIndex));
        }
        /// <summary>
        /// A one-cell row holding the group header, in bold when styles exist.
        /// </summary>
        private Row ConstructRowHeader(IChangedParam data, OxP.WorkbookStylesPart stylesPart)
        {
            if (data==null)
            {
                // A null row is returned only when no item is passed.
                return null;
            }
            if (stylesPart == null)
            {
                return new Row(ConstructCell(data.GroupHeader));
            }
            uint boldStyleIndex = (uint)(stylesPart.Stylesheet.CellFormats.ChildElements.Count - 2);
            return new Row(
                            ConstructCell(data.GroupHeader, boldStyleIndex)
                                  );
        }

        /// <summary>
        /// Writes Number, Name, Setup1 and Setup2 as four text cells in that order.
        /// </summary>
        private Row ConstructRow(IChangedParam data, OxP.WorkbookStylesPart stylesPart)
        {
            if (stylesPart == null)
            {
                return new Row(
                            ConstructCell(data.Number),
                            ConstructCell(data.Name),
                            ConstructCell(data.Setup1),
                            ConstructCell(data.Setup2)
                                 );

            }

            // Count - 1 is index 3. That format's FontId is Fonts.Count - 1 = 1, the regular font,
            // so data rows are not bold.
            uint regularStyleIndex = (uint)(stylesPart.Stylesheet.CellFormats.ChildElements.Count - 1);
            return new Row(
                            ConstructCell(data.Number, regularStyleIndex),
                            ConstructCell(data.Name, regularStyleIndex),
                            ConstructCell(data.Setup1, regularStyleIndex),
                            ConstructCell(data.Setup2, regularStyleIndex)
                                  );
        }

        protected internal Cell ConstructCell(string value)
        {
            // No CellReference is set, so a cell's position comes from its order in the row; all
            // four overloads store the value as given.
            return new Cell()
            {
                CellValue = new CellValue(value),
                DataType = new EnumValue<CellValues>(CellValues.String)
            };
        }

        /// <summary>
        /// For a type other than String, the caller must pass a value already in that type's text
        /// form.
        /// </summary>
        protected internal Cell ConstructCell(string value, CellValues dataType)
        {
            return new Cell()
            {
                CellValue = new CellValue(value),
                DataType = new EnumValue<CellValues>(dataType)
            };
        }

        /// <summary>
        /// StyleIndex is an index into CellFormats, so it only makes sense when CreateStyle has
        /// run.
        /// </summary>
        protected internal Cell ConstructCell(string value, uint styleIndex)
        {
            return new Cell()
            {
                CellValue = new CellValue(value),
                DataType = new EnumValue<CellValues>(CellValues.String),
                StyleIndex = styleIndex
            };
        }

        /// <summary>
        /// Combines an explicit data type with a CellFormats index.
        /// </summary>
        protected internal Cell ConstructCell(string value, CellValues dataType, uint styleIndex)
        {
            return new Cell()
            {
                CellValue = new CellValue(value),
                DataType = new EnumValue<CellValues>(dataType),
                StyleIndex = styleIndex
            };
        }


        #endregion
    }
}
