/*
 * Round-trips workbooks through ExcelHelper. Sheets are written from typed objects, dictionaries
 * and a DataTable, saved, and then read back through a new ExcelHelper opened on the same file
 * with true as the second argument. EPPlus is used directly to check what the helper cannot
 * report: sheet protection, unlocked columns, frozen panes, title cells, the workbook password,
 * and the tables and drawings added by the worksheet extension methods. Part is the row type, and
 * its property names match the header cells when rows are read back as objects.
 */
using System.Collections.Generic;
using System.Data;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using OfficeOpenXml;
using OfficeOpenXml.Drawing;
using WELVAVEX.Common.Utilities.Helpers.ExcelHelper;
using Xunit;

namespace ScanWin.Tests
{
    public class ExcelHelperTests
    {
        /// <summary>
        /// Row type whose public settable properties become the column headers Name and Count,
        /// which read-back maps by name.
        /// </summary>
        public class Part
        {
            public string Name { get; set; }
            public int Count { get; set; }
        }

        [Fact]
        public void WorkbookIsWrittenSavedAndReadBack()
        {
            var file = Path.Combine(TestFolder.Create(), "book.xlsx");
            var excel = new ExcelHelper(file, false);
            // With a title, the sheet holds the title row, the header row and the two parts, which
            // is why LastRow is 4 further down.
            excel.CreateSheet("Parts", "Parts list", new List<Part> { new Part { Name = "bolt", Count = 3 }, new Part { Name = "nut", Count = 5 } });
            excel.CreateSheet("Dict", "Dictionary rows", new List<Dictionary<string, object>> { new Dictionary<string, object> { { "Key", "a" }, { "Value", 1 } } }, new SheetOptions());
            var table = new DataTable();
            table.Columns.Add("Host");
            table.Rows.Add("pc1");
            table.Rows.Add("pc2");
            // This sheet has no title row. It is password-protected, and the two calls that follow
            // unlock column 1 and freeze the panes at row 2, column 1.
            excel.CreateSheet("Table", table, new SheetOptions { SheetPassword = "secret" });
            excel.UnlockColumn("Table", 1);
            excel.FreezePanes("Table", 2, 1);
            // The new row is appended after pc1 and pc2, so reading back gives three hosts in that
            // order.
            excel.AddRow("Table", new List<object> { "pc3" });
            excel.Save();

            var read = new ExcelHelper(file, true);
            Assert.Equal(new[] { "Parts", "Dict", "Table" }, read.GetWorksheetNames());
            Assert.Equal(new[] { "Name", "Count" }, read.GetColumnNames("Parts", true, 1));
            var dimension = read.GetWorksheetDimension("Parts");
            Assert.Equal(4, dimension.LastRow);
            Assert.Equal(2, dimension.LastColumn);
            var errors = new List<string>();
            // Problems are collected into the list passed by ref rather than thrown, so an empty
            // list means every cell was read.
            var data = read.ExcelToDataTable("Table", ref errors, true);
            Assert.Empty(errors);
            Assert.Equal(new[] { "pc1", "pc2", "pc3" }, data.Rows.Cast<DataRow>().Select(r => r["Host"].ToString()));
            var parts = read.GetWorksheetAsObjects<Part>("Parts").ToList();
            Assert.Equal(new[] { "bolt", "nut" }, parts.Select(p => p.Name));
            Assert.Equal(5, parts[1].Count);

            using (var package = new ExcelPackage(new FileInfo(file)))
            {
                var sheet = package.Workbook.Worksheets["Table"];
                Assert.True(sheet.Protection.IsProtected);
                Assert.False(sheet.Column(1).Style.Locked);
                // A frozen pane shows up in the sheet XML as a pane with state "frozen", which
                // EPPlus does not otherwise expose.
                Assert.Contains("state=\"frozen\"", sheet.WorksheetXml.OuterXml);
                Assert.Equal("Dictionary rows", package.Workbook.Worksheets["Dict"].Cells[1, 1].Text);
            }

            var locked = Path.Combine(Path.GetDirectoryName(file), "locked.xlsx");
            var withPassword = new ExcelHelper(locked, false);
            withPassword.CreateSheet("Parts", new List<Part> { new Part { Name = "pin", Count = 1 } }, new SheetOptions());
            // Saving with a password encrypts the package, and EPPlus can open it only with that
            // same password.
            withPassword.Save("open-sesame");
            using (var package = new ExcelPackage(new FileInfo(locked), "open-sesame"))
            {
                // Without a title, row 1 is the header, so the first data value is in row 2.
                Assert.Equal("pin", package.Workbook.Worksheets["Parts"].Cells[2, 1].Text);
            }
        }

        [Fact]
        public void UnevenRecordsSeveralTablesAndDrawingsOnOneSheet()
        {
            var file = Path.Combine(TestFolder.Create(), "mixed.xlsx");
            var picture = Path.Combine(Path.GetDirectoryName(file), "dot.png");
            // A 4 by 4 PNG is just enough for AddImage to embed.
            using (var bitmap = new Bitmap(4, 4)) bitmap.Save(picture, ImageFormat.Png);

            var excel = new ExcelHelper(file, false);
            // The second record lists its keys in another order, holds Count as the string "5" and
            // has a Note where the first has null.
            excel.CreateSheet("Parts", new List<Dictionary<string, object>>
            {
                new Dictionary<string, object> { { "Name", "bolt" }, { "Count", 3 }, { "Note", null } },
                new Dictionary<string, object> { { "Count", "5" }, { "Name", "nut" }, { "Note", "loose" } }
            }, new SheetOptions());
            excel.CreateSheet("Plain", new SheetOptions());
            excel.AddRow("Plain", new List<object> { "Host", "Port" });
            excel.Save();

            using (var package = new ExcelPackage(new FileInfo(file)))
            {
                var sheet = package.Workbook.Worksheets["Parts"];
                // Two lists, two images and two shapes are added after saving. Together with the
                // sheet's own data table, this is what gives 3 tables and 4 drawings further down.
                sheet.AddList(5, 1, new List<string> { "a" });
                sheet.AddList(5, 4, new List<string> { "b" });
                sheet.AddImage(12, 1, picture);
                sheet.AddImage(2, 11, picture);
                sheet.AddCustomShape(12, 1, eShapeStyle.Rect, "one");
                sheet.AddCustomShape(2, 11, eShapeStyle.Rect, "two");
                package.Save();
            }

            var read = new ExcelHelper(file, true);
            var parts = read.GetWorksheetAsObjects<Part>("Parts").ToList();
            // The extra tables and drawings must not disturb reading, and "5" must convert to the
            // int 5.
            Assert.Equal(new[] { "bolt/3", "nut/5" }, parts.Select(p => p.Name + "/" + p.Count));
            Assert.Equal(new[] { "Host", "Port" }, read.GetColumnNames("Plain", true));
            using (var package = new ExcelPackage(new FileInfo(file)))
            {
                var sheet = package.Workbook.Worksheets["Parts"];
                Assert.Equal(3, sheet.Tables.Count);
                Assert.Equal(4, sheet.Drawings.Count);
                // Columns follow the first record's key order (Name, Count, Note), so the second
                // record's Note lands in row 3, column 3.
                Assert.Equal("loose", sheet.Cells[3, 3].Text);
            }
        }
    }
}
