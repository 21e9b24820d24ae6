using OfficeOpenXml;
using OfficeOpenXml.Drawing;
using OfficeOpenXml.Drawing.Chart;
using OfficeOpenXml.Table;
using System;
using System.Collections.Generic;
using System.Data;
using System.Drawing;
using System.Dynamic;
using System.Globalization;
using System.Linq;
using System.Reflection;

namespace WELVAVEX.Common.Utilities.Helpers.ExcelHelper
{
    public static class EPPlusExtensionMethods
    {
        public static ExcelComment AddComment(this ExcelWorksheet ws, int columnIndex, int rowIndex, string comment, string author)
        {
            // The arguments are passed to Cells as row first, then column, which is the reverse of
            // this method's parameter order.
            return ws.Cells[rowIndex, columnIndex].AddComment(comment, author);
        }

        /// <summary>
        /// Insert an image into your excel document
        /// </summary>
        /// <param name="ws">Excel Worksheet object.</param>
        /// <param name="columnIndex">Starting column that the image will be inserted into.</param>
        /// <param name="rowIndex">Starting row that the image will be inserted in.</param>
        /// <param name="filePath">The path for the image file.</param>
        public static ExcelPicture AddImage(this ExcelWorksheet ws, int columnIndex, int rowIndex, string filePath)
        {
            Bitmap image = new Bitmap(filePath);
            // The drawing name separates row and column, so row 1 column 12 ("pic1_12") and row 11
            // column 2 ("pic11_2") do not clash.
            ExcelPicture excelImage = ws.Drawings.AddPicture("pic" + rowIndex.ToString() + "_" + columnIndex.ToString(), image);

            excelImage.From.Column = columnIndex;
            excelImage.From.Row = rowIndex;
            excelImage.From.ColumnOff = PixelsToEmu(2); //Two pixel space for better alignment
            excelImage.From.RowOff = PixelsToEmu(2);

            // The size is fixed at 100 by 100, whatever size the source bitmap has.
            excelImage.SetSize(100, 100);
            image.Dispose();
            return excelImage;
        }

        private static int PixelsToEmu(this int pixels)
        {
            // One pixel is 9525 EMUs at 96 DPI. For example, 2 pixels become 19050.
            return pixels * 9525;
        }

        /// <summary>
        /// Insert a custom styled shape into your excel document
        /// </summary>
        /// <param name="ws">Excel Worksheet object.</param>
        /// <param name="columnIndex">Starting column that the shape will be inserted into.</param>
        /// <param name="rowIndex">Starting row that the shape will be inserted in.</param>
        /// <param name="shapeStyle">The style of shape you want (ellipse, roundrect, etc..).</param>
        /// <param name="text">The text you want to be displayed on the shape you are creating.</param>
        public static ExcelShape AddCustomShape(this ExcelWorksheet ws, int columnIndex, int rowIndex, eShapeStyle shapeStyle, string text)
        {
            // The "cs" name is built the same way as the image name, row and column apart.
            ExcelShape shape = ws.Drawings.AddShape("cs" + rowIndex.ToString() + "_" + columnIndex.ToString(), shapeStyle);
            shape.From.Column = columnIndex;
            shape.From.Row = rowIndex;

            shape.From.ColumnOff = PixelsToEmu(5); // 5 pixels off from edge
            shape.SetSize(100, 100);
            shape.RichText.Add(text);
            return shape;
        }

        /// <summary>
        /// Lazy fallback to join multiple lists to a worksheet
        /// </summary>
        /// <typeparam name="T">Type to add to the worksheet.</typeparam> 
        /// <param name="ws">Excel worksheet.</param> 
        /// <param name="columnIndex">column index.</param> 
        /// <param name="rowIndex">row index.</param> 
        /// <param name="query">data to add.</param> 
        public static void AddList<T>(this ExcelWorksheet ws, int columnIndex, int rowIndex, List<T> query, bool replaceUnderscores = true)
        {
            if (query == null || !query.Any()) return;

            var columns = GetColumns(query, replaceUnderscores);
            int headingsCount = columns.Count;

            AddHeaders(ws, rowIndex, columnIndex, columns.Keys);
            AddData(ws, rowIndex, columnIndex, query);
            FormatColumns(ws, columnIndex, columns, headingsCount);
            CreateAndFormatTable(ws, rowIndex, columnIndex, headingsCount, query.Count);
        }

        public static void AddList(this ExcelWorksheet ws, int columnIndex, int rowIndex, List<Dictionary<string, object>> data, bool replaceUnderscores = true)
        {
            if (data == null || !data.Any()) return;

            var columns = GetColumns(data, replaceUnderscores);
            int headingsCount = columns.Count;

            AddHeaders(ws, rowIndex, columnIndex, columns.Keys);
            AddData(ws, rowIndex, columnIndex, data);
            FormatColumns(ws, columnIndex, columns, headingsCount);
            CreateAndFormatTable(ws, rowIndex, columnIndex, headingsCount, data.Count);
        }

        /// <summary>
        /// Add a row to the end of the worksheet.
        /// </summary>
        /// <param name="worksheet"></param>
        /// <param name="data"></param>
        public static void AddRow(this ExcelWorksheet worksheet, List<object> data)
        {
            if (data == null || !data.Any()) return;

            // On an empty sheet Dimension is null, so the lifted addition yields null and writing
            // starts at row 1. Otherwise it starts one row below the last used row.
            int startRowIndex = worksheet.Dimension?.End.Row + 1 ?? 1;
            int startColumnIndex = 1;

            foreach (var item in data)
            {
                worksheet.Cells[startRowIndex, startColumnIndex++].Value = item;
            }
        }

        private static Dictionary<string, Type> GetColumns<T>(List<T> data, bool replaceUnderscores = true)
        {
            // Strings, decimals and dates are handled like primitives, so a list of them produces
            // a single "Value" column instead of reflected properties.
            var isPrimitive = typeof(T).IsPrimitive || typeof(T) == typeof(string) || typeof(T) == typeof(decimal) || typeof(T) == typeof(DateTime) || typeof(T) == typeof(DateTimeOffset);

            var type = typeof(T);

            if (isPrimitive)
            {
                var dic = new Dictionary<string, Type>();
                dic.Add("Value", type);

                return dic;
            }

            // take col names from properties of model if not primitive types
            if (!replaceUnderscores)
                return type.GetProperties().ToDictionary(x => x.Name, x => Nullable.GetUnderlyingType(x.PropertyType) ?? x.PropertyType);
            else
                return type.GetProperties().ToDictionary(x => x.Name.Replace('_', ' '), x => Nullable.GetUnderlyingType(x.PropertyType) ?? x.PropertyType);
        }

        private static Dictionary<string, Type> GetColumns(List<Dictionary<string, object>> data, bool replaceUnderscores = true)
        {
            // Column names and types come only from the first record. A null value there gives an
            // object column, and keys that only later records have get no header.
            var listHeadings = data[0];
            if (!replaceUnderscores)
                return listHeadings.ToDictionary(x => x.Key, x => x.Value?.GetType() ?? typeof(object));
            else
                return listHeadings.ToDictionary(x => x.Key.Replace('_', ' '), x => x.Value?.GetType() ?? typeof(object));
        }

        private static void AddHeaders(ExcelWorksheet ws, int rowIndex, int columnIndex, IEnumerable<string> headers)
        {
            int headingStartIndex = columnIndex;
            foreach (var heading in headers)
            {
                ws.Cells[rowIndex, headingStartIndex++].Value = heading;
            }
        }

        private static void AddData<T>(ExcelWorksheet ws, int rowIndex, int columnIndex, List<T> data)
        {
            int itemStartRowIndex = rowIndex + 1;
            foreach (var item in data)
            {
                var itemStartColumnIndex = columnIndex;

                // This check matches the one in GetColumns so that each data row lines up with the
                // headers written earlier.
                var isPrimitive = typeof(T).IsPrimitive || typeof(T) == typeof(string) || typeof(T) == typeof(decimal) || typeof(T) == typeof(DateTime) || typeof(T) == typeof(DateTimeOffset);

                if (isPrimitive)
                {
                    ws.Cells[itemStartRowIndex, itemStartColumnIndex].Value = item.ConvertValue();
                }
                else
                {
                    // Properties are enumerated in the same order GetColumns used, which keeps
                    // each value under its own header.
                    foreach (var property in typeof(T).GetProperties())
                    {
                        ws.Cells[itemStartRowIndex, itemStartColumnIndex++].Value = property.GetValue(item).ConvertValue();
                    }
                }
                itemStartRowIndex++;
            }
        }

        private static void AddData(ExcelWorksheet ws, int rowIndex, int columnIndex, List<Dictionary<string, object>> data)
        {
            int itemStartRowIndex = rowIndex + 1;
            foreach (var item in data)
            {
                var itemStartColumnIndex = columnIndex;

                // Values are looked up by the first record's keys, the headers' order, so each
                // lands under its own header; a key the record lacks leaves its cell empty.
                foreach (var key in data[0].Keys)
                {
                    item.TryGetValue(key, out var property);
                    ws.Cells[itemStartRowIndex, itemStartColumnIndex++].Value = property.ConvertValue();
                }
                itemStartRowIndex++;
            }
        }

        private static void FormatColumns(ExcelWorksheet worksheet, int columnIndex, Dictionary<string, Type> columns, int headingsCount)
        {
            for (var x = 0; x < headingsCount; x++)
            {
                // ElementAt relies on the dictionary keeping the order it was built in, the same
                // order the headers were written in.
                var colType = columns.ElementAt(x).Value;

                var col = worksheet.Column(x + columnIndex);

                // The nullable checks never match, because GetColumns has already unwrapped
                // nullable types. Types not listed here, such as decimal or bool, keep the default
                // format.
                if (colType == typeof(DateTime) || colType == typeof(DateTime?) || colType == typeof(DateTimeOffset) || colType == typeof(DateTimeOffset?))
                {
                    col.Style.Numberformat.Format = "dd/mm/yyyy hh:mm";
                }
                else if (colType == typeof(string))
                {
                    col.Style.Numberformat.Format = "@";
                }
                else if (colType == typeof(int) || colType == typeof(long))
                {
                    col.Style.Numberformat.Format = "0";
                }
                else if (colType == typeof(double) || colType == typeof(float))
                {
                    col.Style.Numberformat.Format = "0.00";
                }
            }
        }

        private static void CreateAndFormatTable(ExcelWorksheet worksheet, int rowIndex, int columnIndex, int headingsCount, int rowCount)
        {
            var colIndexTo = columnIndex + headingsCount - 1;
            // The range spans the header row plus rowCount data rows. For example, rowIndex 1 with
            // 3 records gives rows 1 to 4.
            ExcelRange rg = worksheet.Cells[rowIndex, columnIndex, rowIndex + rowCount, colIndexTo];
            // The table name comes from the sheet name; a second table on the same sheet also
            // takes the count of tables already there, e.g. "Parts_Table1".
            var tabName = CreateSafeTableName(worksheet.Name + "_Table" + (worksheet.Tables.Count > 0 ? worksheet.Tables.Count.ToString() : ""));
            var tab = worksheet.Tables.Add(rg, tabName);
            tab.TableStyle = TableStyles.Medium2;

            for (var x = 0; x < headingsCount; x++)
            {
                worksheet.Column(x + columnIndex).AutoFit();
            }
        }

        public static void CreateAndFormatTable(this ExcelWorksheet worksheet, int skipRows)
        {
            if (worksheet.Dimension == null)
            {
                throw new InvalidOperationException("Worksheet has no data");
            }

            // skipRows moves the table's top row down. For example, with data starting at row 1
            // and skipRows 2, the header is taken from row 3.
            var rowFrom = (worksheet.Dimension.Start.Row + skipRows);
            var colFrom = worksheet.Dimension.Start.Column;
            var rowTo = worksheet.Dimension.End.Row;
            var colTo = worksheet.Dimension.End.Column;
            ExcelRange rg = worksheet.Cells[rowFrom, colFrom, rowTo, colTo];

            var tabName = CreateSafeTableName(worksheet.Name + "_Table");
            var tab = worksheet.Tables.Add(rg, tabName);
            tab.TableStyle = TableStyles.Medium2;

            for (var x = 0; x < colTo - colFrom + 1; x++)
            {
                worksheet.Column(x + colFrom).AutoFit();
            }
        }

        public static ExcelChart AddChart(this ExcelWorksheet worksheet, string name, eChartType chartType)
        {
            return worksheet.Drawings.AddChart(name, chartType);
        }

        public static IEnumerable<T> ConvertTableToObjects<T>(this ExcelTable table) where T : new()
        {
            // Converts a stored date serial to a UTC DateTime counting from 1900-01-01. Serials
            // below 1 throw, so 0 is rejected even though the message says "smaller than 0".
            Func<double, DateTime> convertDateTime = (double excelDate) =>
            {
                if (excelDate < 1)
                    throw new ArgumentException("Excel dates cannot be smaller than 0.");

                var dateOfReference = new DateTime(1900, 1, 1, 0, 0, 0, DateTimeKind.Utc);

                // Above 60 two days are subtracted, otherwise one. For example 61 becomes
                // 1900-01-01 plus 59 days, which is 1900-03-01, and 1 becomes 1900-01-01 itself.
                if (excelDate > 60d)
                    excelDate = excelDate - 2;
                else
                    excelDate = excelDate - 1;
                return dateOfReference.AddDays(excelDate);
            };

            var tprops = (new T())
                .GetType().GetProperties().ToList();

            var start = table.Address.Start;
            var end = table.Address.End;
            var cells = new List<ExcelRangeBase>();

            // Add cells
            for (var r = start.Row; r <= end.Row; r++)
                for (var c = start.Column; c <= end.Column; c++)
                    cells.Add(table.WorkSheet.Cells[r, c]);

            var groups = cells
                .GroupBy(cell => cell.Start.Row)
                .ToList();

            // Assume the second row represents column data types (big assumption!)
            var types = groups
                .Skip(1)
                .First()
                .Select(rcell => rcell.Value?.GetType())
                .ToList();

            // Assume first row has the column names
            var colnames = groups.First()
                .Select((hcell, idx) => new { Name = hcell.Value.ToString(), index = idx })
                .Where(o => tprops.Select(p => p.Name).Contains(o.Name))
                .ToList();

            // Everything after the header is data
            return groups
                .Skip(1)
                .Select(cg =>
                    cg.Select(c => c.Value).ToList()
                ).Select(row =>
                {
                    var tnew = new T();
                    colnames.ForEach(colname =>
                    {
                        var val = row[colname.index];
                        var type = types[colname.index];
                        var prop = tprops.First(p => p.Name == colname.Name);

                        // Convert Excel double to the property type
                        if (type == typeof(double))
                        {
                            if (!string.IsNullOrWhiteSpace(val?.ToString()))
                            {
                                // A later row may hold the number as text where the first data
                                // row held a double, so the value is converted, not unboxed.
                                var dbl = Convert.ToDouble(val, CultureInfo.InvariantCulture);
                                // The int cast truncates toward zero, so 2.9 becomes 2.
                                if (prop.PropertyType == typeof(int))
                                    prop.SetValue(tnew, (int)dbl);
                                else if (prop.PropertyType == typeof(double))
                                    prop.SetValue(tnew, dbl);
                                else if (prop.PropertyType == typeof(DateTime))
                                    prop.SetValue(tnew, convertDateTime(dbl));
                                else
                                    throw new NotImplementedException(
                                        string.Format("Type '{0}' not implemented yet!", prop.PropertyType.Name)
                                    );
                            }
                        }
                        else
                        {
                            // Non-double cells are assigned as-is, so the cell's runtime type must
                            // match the property type or SetValue throws.
                            prop.SetValue(tnew, val);
                        }
                    });
                    return tnew;
                });
        }

        public static IEnumerable<dynamic> AsDynamicEnumerable(this DataTable dataTable)
        {
            if (dataTable == null)
            {
                yield break;
            }

            foreach (DataRow row in dataTable.Rows)
            {
                // The expando is used through IDictionary so that column names can serve as member
                // names at runtime.
                IDictionary<string, object> expando = new ExpandoObject();

                foreach (DataColumn column in dataTable.Columns)
                {
                    var value = row[column.ColumnName];
                    // Spaces are stripped from names so the members can be reached as dynamic
                    // properties. DBNull becomes null, which makes the Get*Value helpers return
                    // null.
                    expando[column.ColumnName.Replace(" ", "")] = Convert.IsDBNull(value) ? null : value;
                }

                yield return expando;
            }
        }

        #region Check values
        public static string GetStringValue(this IDictionary<string, object> expando, string value)
        {
            if (expando == null || string.IsNullOrEmpty(value) || !expando.ContainsKey(value))
            {
                return null;
            }

            return expando[value]?.ToString();
        }

        public static bool? GetBoolValue(this IDictionary<string, object> expando, string value)
        {
            if (expando == null || string.IsNullOrEmpty(value) || !expando.ContainsKey(value))
            {
                return null;
            }

            // A boxed bool is returned directly. Any other non-string value leads to null through
            // the string check below.
            bool? resultValue = expando[value] as bool?;
            if (resultValue.HasValue)
            {
                return resultValue.Value;
            }

            string resultString = expando[value] as string;
            if (string.IsNullOrEmpty(resultString))
            {
                return null;
            }

            // A string that fails to parse yields null.
            return bool.TryParse(resultString, out var result) ? result : (bool?)null;
        }

        public static int? GetIntValue(this IDictionary<string, object> expando, string value)
        {
            if (expando == null || string.IsNullOrEmpty(value) || !expando.ContainsKey(value))
            {
                return null;
            }

            int? resultValue = expando[value] as int?;
            if (resultValue.HasValue)
            {
                return resultValue.Value;
            }

            string resultString = expando[value] as string;
            if (string.IsNullOrEmpty(resultString))
            {
                return null;
            }

            // A string that fails to parse yields null. Boxed long or double values give
            // null, because the as-cast matches only int.
            return int.TryParse(resultString, out var result) ? result : (int?)null;
        }

        public static long? GetLongValue(this IDictionary<string, object> expando, string value)
        {
            if (expando == null || string.IsNullOrEmpty(value) || !expando.ContainsKey(value))
            {
                return null;
            }

            long? resultValue = expando[value] as long?;
            if (resultValue.HasValue)
            {
                return resultValue.Value;
            }

            string resultString = expando[value] as string;
            if (string.IsNullOrEmpty(resultString))
            {
                return null;
            }

            // A string that fails to parse yields null.
            return long.TryParse(resultString, out var result) ? result : (long?)null;
        }

        public static Guid? GetGuidValue(this IDictionary<string, object> expando, string value)
        {
            if (expando == null || string.IsNullOrEmpty(value) || !expando.ContainsKey(value))
            {
                return null;
            }

            Guid? resultValue = expando[value] as Guid?;
            if (resultValue.HasValue)
            {
                return resultValue.Value;
            }

            string resultString = expando[value] as string;
            if (string.IsNullOrEmpty(resultString))
            {
                return null;
            }

            // A string that fails to parse yields null.
            return Guid.TryParse(resultString, out var result) ? result : (Guid?)null;
        }

        public static DateTime? GetDateTimeValue(this IDictionary<string, object> expando, string value)
        {
            if (expando == null || string.IsNullOrEmpty(value) || !expando.ContainsKey(value))
            {
                return null;
            }

            DateTime? resultValue = expando[value] as DateTime?;

            if (resultValue.HasValue)
            {
                return resultValue.Value;
            }

            string resultString = expando[value] as string;
            if (string.IsNullOrEmpty(resultString))
            {
                return null;
            }

            // The string is parsed with the invariant culture. A failed parse yields null.
            return DateTime.TryParse(resultString, CultureInfo.InvariantCulture, DateTimeStyles.None, out var result) ? result : (DateTime?)null;
        }
        #endregion

        /// <summary>
        /// Excel table names must begin with a letter or an underscore. They can only contain letters, numbers, and underscores. They cannot contain spaces, "-" or "+".
        /// To get a safe name we replace any spaces with an underscore, remove anything else not allowed, and add an underscore as a prefix if needed
        /// </summary>
        /// <param name="tableName"></param>
        public static string CreateSafeTableName(string tableName)
        {
            if (string.IsNullOrEmpty(tableName))
            {
                // An empty input is replaced with a new GUID string, which the steps below then
                // clean up and prefix.
                tableName = Guid.NewGuid().ToString();
            }

            // first replace space with underscore
            var safeName = tableName.Replace(" ", "_");
            // then replace any other characters not allowed
            safeName = new string(safeName.Where(c => (Char.IsLetterOrDigit(c) || c == '_')).ToArray());
            // then add underscore as a prefix if first char is not a letter
            if (!Char.IsLetter(safeName[0]))
            {
                safeName = "_" + safeName;
            }
            // Names are capped at 255 characters, counting the underscore prefix.
            if (safeName.Length > 255)
            {
                safeName = safeName.Substring(0, 255);
            }
            return safeName;
        }
    }
}
