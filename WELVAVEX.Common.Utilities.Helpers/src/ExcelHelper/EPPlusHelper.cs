namespace WELVAVEX.Common.Utilities.Helpers.ExcelHelper
{
    using System;
    using System.Collections.Generic;
    using System.Data;
    using System.Diagnostics;
    using System.IO;
    using System.Linq;
    using OfficeOpenXml;

    /// <summary>
    /// The EPPlus helper class.
    /// </summary>
    public class EPPlusHelper : IDisposable
    {
        private bool disposed;

        private readonly ExcelPackage _package;
        /// <summary>
        /// Only SaveAs sets this. Save and Launch depend on it, and a file opened through the
        /// constructor starts unsaved.
        /// </summary>
        private bool _isSaved = false;

        /// <summary>
        /// Gets the package.
        /// </summary>
        public ExcelPackage Package
        {
            get
            {
                return this._package;
            }
        }

        /// <summary>
        /// Gets or sets the file name.
        /// </summary>
        public string FileName { get; set; }

        /// <summary>
        /// Gets the worksheets.
        /// </summary>
        public Dictionary<string, ExcelWorksheet> Worksheets { get; private set; }

        /// <summary>
        /// Initialises a new instance of the <see cref="EPPlusHelper"/> class.
        /// </summary>
        public EPPlusHelper()
        {
            this._package = new ExcelPackage();
            this._package.Workbook.Properties.Created = DateTime.Now;
            // Worksheets holds only sheets that were present at load or added through CreateSheet.
            // Sheets added directly on Package are not in it, so the name-keyed methods reject or
            // ignore them.
            this.Worksheets = new Dictionary<string, ExcelWorksheet>();
        }

        /// <summary>
        /// Initialises a new instance of the <see cref="EPPlusHelper"/> class.
        /// </summary>
        /// <param name="fileName">
        /// The file name.
        /// </param>
        /// <param name="author">
        /// The author.
        /// </param>
        /// <param name="title">
        /// The title.
        /// </param>
        /// <param name="subject">
        /// The subject.
        /// </param>
        public EPPlusHelper(string fileName, string author = "", string title = "", string subject = "")
        {
            this.FileName = fileName;
            var f = new FileInfo(fileName);
            //// ExcelPackage accommodates files that don't exist also. No need for separate code.
            this._package = new ExcelPackage(f);
            this._package.Workbook.Properties.Created = DateTime.Now;

            this.SetWorkbookProperties(author, title, subject);

            this.Worksheets = new Dictionary<string, ExcelWorksheet>();
            // Only an existing file has sheets to index. A new file starts with an empty
            // dictionary.
            if (f.Exists)
            {
                foreach (ExcelWorksheet exWork in _package.Workbook.Worksheets)
                {
                    Worksheets.Add(exWork.Name, exWork);
                }
            }
            else
            {
                _package.Workbook.Properties.Created = DateTime.Now;
            }
        }

        /// <summary>
        /// The get worksheet names.
        /// </summary>
        /// <returns>
        /// The <see cref="List"/>.
        /// </returns>
        public List<string> GetWorksheetNames()
        {
            return this.Worksheets.Keys.ToList();
        }

        /// <summary>
        /// The get worksheet dimention.
        /// </summary>
        /// <param name="sheetName">
        /// The sheet name.
        /// </param>
        /// <returns>
        /// The <see cref="WorksheetDimension"/>.
        /// </returns>
        public WorksheetDimension GetWorksheetDimention(string sheetName)
        {
            if (!this.Worksheets.ContainsKey(sheetName)) 
                throw new InvalidOperationException("Worksheet does not exist: " + sheetName);
            
            // A sheet with no used cells yields an empty WorksheetDimension with no name. A
            // missing sheet throws InvalidOperationException, not the ArgumentException used
            // elsewhere.
            return this.Worksheets[sheetName].Dimension == null ? new WorksheetDimension() : new WorksheetDimension
            {
                WorksheetName = sheetName,
                FirstRow = this.Worksheets[sheetName].Dimension.Start.Row,
                LastRow = this.Worksheets[sheetName].Dimension.End.Row,
                FirstColumn = this.Worksheets[sheetName].Dimension.Start.Column,
                LastColumn = this.Worksheets[sheetName].Dimension.End.Column
            };
        }

        /// <summary>
        /// The get column names.
        /// </summary>
        /// <param name="sheetName">
        /// The sheet name.
        /// </param>
        /// <param name="hasHeaderRow">
        /// The has header row.
        /// </param>
        /// <param name="skipRows">
        /// The skip rows.
        /// </param>
        /// <returns>
        /// The <see cref="List"/>.
        /// </returns>
        /// <exception cref="ArgumentException">
        /// </exception>
        public List<string> GetColumnNames(string sheetName, bool hasHeaderRow, int skipRows = 0)
        {
            var columnNames = new List<string>();

            var currentWorksheet = this.Package.Workbook.Worksheets[sheetName];
            if (currentWorksheet == null) throw new ArgumentException("Worksheet not found: " + sheetName);
            if (currentWorksheet.Dimension == null) throw new ArgumentException("No dimensions found in worksheet: " + sheetName);
            
            // One name is returned per column of the used range. A column without a header, or
            // every column when hasHeaderRow is false, is named after its sheet column number,
            // e.g. "Column 3". Duplicates are not renamed here.
            for (var j = currentWorksheet.Dimension.Start.Column; j <= currentWorksheet.Dimension.End.Column; j++)
            {
                var header = currentWorksheet.Cells[1 + skipRows, j].Value;
                if (header != null && hasHeaderRow)
                {
                    columnNames.Add(header.ToString());
                }
                else
                {
                    columnNames.Add("Column " + j);
                }
            }

            return columnNames;
        }

        /// <summary>
        /// The set workbook properties.
        /// </summary>
        /// <param name="author">
        /// The author.
        /// </param>
        /// <param name="title">
        /// The title.
        /// </param>
        /// <param name="subject">
        /// The subject.
        /// </param>
        public void SetWorkbookProperties(string author, string title, string subject)
        {
            this._package.Workbook.Properties.Author = author;
            this._package.Workbook.Properties.Title = title;
            this._package.Workbook.Properties.Subject = subject;
        }

        /// <summary>
        /// The create sheet.
        /// </summary>
        /// <param name="sheetName">
        /// The sheet name.
        /// </param>
        /// <returns>
        /// The <see cref="ExcelWorksheet"/>.
        /// </returns>
        /// <exception cref="ArgumentException">
        /// </exception>
        public ExcelWorksheet CreateSheet(string sheetName)
        {
            // Duplicates are checked against the dictionary, which must stay in step with the
            // workbook.
            if (this.Worksheets.ContainsKey(sheetName)) throw new ArgumentException("Worksheet with name already exists: " + sheetName);
            var sheet = this._package.Workbook.Worksheets.Add(sheetName);
            sheet.Name = sheetName;
            // Every cell of a new sheet defaults to Calibri 11.
            sheet.Cells.Style.Font.Size = 11;
            sheet.Cells.Style.Font.Name = "Calibri";
            this.Worksheets.Add(sheetName, sheet);
            return sheet;
        }

        /// <summary>
        /// The delete sheet.
        /// </summary>
        /// <param name="sheetName">
        /// The sheet name.
        /// </param>
        public void DeleteSheet(string sheetName)
        {
            // An unknown name is ignored. The sheet is removed from the package first, then from
            // the dictionary.
            if (this.Worksheets.ContainsKey(sheetName))
            {
                this._package.Workbook.Worksheets.Delete(sheetName);
                this.Worksheets.Remove(sheetName);
            }
        }

        /// <summary>
        /// The freeze panes.
        /// </summary>
        /// <param name="sheetName">
        /// The sheet name.
        /// </param>
        /// <param name="row">
        /// The row.
        /// </param>
        /// <param name="column">
        /// The column.
        /// </param>
        public void FreezePanes(string sheetName, int row, int column)
        {
            // An unknown sheet is ignored here, while the lock methods throw for it.
            if (this.Worksheets.ContainsKey(sheetName))
            {
                this.Worksheets[sheetName].View.FreezePanes(row, column);
            }
        }

        /// <summary>
        /// The un freeze panes.
        /// </summary>
        /// <param name="sheetName">
        /// The sheet name.
        /// </param>
        public void UnFreezePanes(string sheetName)
        {
            // An unknown sheet is ignored.
            if (this.Worksheets.ContainsKey(sheetName))
            {
                this.Worksheets[sheetName].View.UnFreezePanes();
            }
        }

        /// <summary>
        /// The get table as objects.
        /// </summary>
        /// <param name="sheetName">
        /// The sheet name.
        /// </param>
        /// <typeparam name="T">
        /// Type parameter
        /// </typeparam>
        /// <returns>
        /// The <see cref="IEnumerable"/>.
        /// </returns>
        /// <exception cref="ArgumentException">
        /// </exception>
        public IEnumerable<T> GetTableAsObjects<T>(string sheetName) where T : new()
        {
            if (!this.Worksheets.ContainsKey(sheetName)) 
                throw new ArgumentException("Worksheet not found: " + sheetName);

            var excelWorksheets = this.Worksheets[sheetName];

            if (!excelWorksheets.Tables.Any()) 
                throw new ArgumentException("No tables found in worksheet: " + sheetName);

            // Only the first table on the sheet is read, and any others are left out.
            return excelWorksheets.Tables[0].ConvertTableToObjects<T>();
        }

        /// <summary>
        /// The excel to data table.
        /// </summary>
        /// <param name="worksheetName">
        /// The worksheet name.
        /// </param>
        /// <param name="errorList">
        /// The error list.
        /// </param>
        /// <param name="hasHeaderRow">
        /// The has header row.
        /// </param>
        /// <param name="skipRows">
        /// The skip rows.
        /// </param>
        /// <returns>
        /// The <see cref="DataTable"/>.
        /// </returns>
        /// <exception cref="ArgumentException">
        /// </exception>
        public DataTable ExcelToDataTable(string worksheetName, ref List<string> errorList, bool hasHeaderRow, int skipRows = 0)
        {
            var dataTable = new DataTable();
            // A new list replaces whatever the caller passed in, so errors never carry over
            // between calls.
            errorList = new List<string>();

            // The sheet is looked up through the package rather than Worksheets, so sheets missing
            // from the dictionary can still be read.
            var currentWorksheet = this.Package.Workbook.Worksheets[worksheetName];
            if (currentWorksheet == null) throw new ArgumentException("Worksheet not found: " + worksheetName);
            if (currentWorksheet.Dimension == null) throw new ArgumentException("No dimensions found in worksheet: " + worksheetName);

            for (var j = currentWorksheet.Dimension.Start.Column; j <= currentWorksheet.Dimension.End.Column; j++)
            {
                var colName = "Column " + j;
                var dataTypes = new HashSet<Type>();

                //// Find data types
                for (var rowNum = currentWorksheet.Dimension.Start.Row + Convert.ToInt32(hasHeaderRow) + skipRows; rowNum <= currentWorksheet.Dimension.End.Row; rowNum++)
                {
                    if (currentWorksheet.Cells[rowNum, j].Value != null)
                        dataTypes.Add(currentWorksheet.Cells[rowNum, j].Value.GetType());
                }

                // The header row is absolute row 1+skipRows, whatever the used range's start row.
                var header = currentWorksheet.Cells[1 + skipRows, j].Value;
                // Type inference runs only when the cell in row 1+skipRows is filled, even when
                // hasHeaderRow is false. An empty cell there always gives a string column.
                if (header != null)
                {
                    if (hasHeaderRow)
                    {
                        colName = header.ToString();

                        //// Ensure column names are unique, append _i
                        if (dataTable.Columns.Contains(colName))
                        {
                            // The sheet column number is appended to a repeated header. For
                            // example, a second "Name" in column 4 becomes "Name_4".
                            colName += "_" + j;
                        }
                    }

                    //// Assign column type
                    Type type;
                    // A column is typed only when every non-empty data cell holds the same CLR
                    // type. Mixed types, or a column with no values at all, fall back to string.
                    if (dataTypes.Count == 1)
                    {
                        type = dataTypes.First();
                    }
                    else
                    {
                        type = typeof(string);
                    }

                    if (type == typeof(DateTime))
                    {
                        dataTable.Columns.Add(colName, typeof(DateTime));
                    }
                    else if (type == typeof(bool))
                    {
                        dataTable.Columns.Add(colName, typeof(bool));
                    }
                    else if (type == typeof(double))
                    {
                        if (type.ToString().Contains(".") || type.ToString().Contains(","))
                        {
                            dataTable.Columns.Add(colName, typeof(decimal));
                        }
                        else
                        {
                            dataTable.Columns.Add(colName, typeof(long));
                        }
                    }
                    else
                    {
                        dataTable.Columns.Add(colName, typeof(string));
                    }
                }
                else
                {
                    //// No header; plain string column
                    dataTable.Columns.Add(colName, typeof(string));
                }
            }

            for (var i = currentWorksheet.Dimension.Start.Row + Convert.ToInt32(hasHeaderRow) + skipRows; i <= currentWorksheet.Dimension.End.Row; i++)
            {
                var row = dataTable.NewRow();

                for (var j = currentWorksheet.Dimension.Start.Column; j <= currentWorksheet.Dimension.End.Column; j++)
                {
                    var value = currentWorksheet.Cells[i, j].Value;

                    if (value != null)
                    {
                        try
                        {
                            // DataTable columns are zero-based from the first used column. If the
                            // used range starts at column C (3), then sheet column 3 maps to
                            // DataTable column 0.
                            row[j - currentWorksheet.Dimension.Start.Column] = value;
                        }
                        catch
                        {
                            errorList.Add("Row " + (i - 1) + ", Column " + j + ". Invalid " + dataTable.Columns[j - currentWorksheet.Dimension.Start.Column].DataType.ToString().Replace("System.", "") + " value:  " + value.ToString());
                        }
                    }
                }

                // Rows with no values are kept as all-DBNull rows, so the row count always matches
                // the used range.
                dataTable.Rows.Add(row);
            }

            return dataTable;
        }

        /// <summary>
        /// The save as.
        /// </summary>
        /// <param name="fileName">
        /// The file name.
        /// </param>
        public void SaveAs(string fileName)
        {
            this.FileName = fileName;
            var f = new FileInfo(this.FileName);

            this._package.SaveAs(f);

            // The flag is set after SaveAs returns, so a failed write leaves it false.
            _isSaved = true;
        }

        /// <summary>
        /// The save as.
        /// </summary>
        /// <param name="fileName">
        /// The file name.
        /// </param>
        /// <param name="password">
        /// The password.
        /// </param>
        public void SaveAs(string fileName, string password)
        {
            this.FileName = fileName;
            var f = new FileInfo(this.FileName);

            this._package.SaveAs(f, password);

            _isSaved = true;
        }

        /// <summary>
        /// The save.
        /// </summary>
        public void Save()
        {
            // Until the first SaveAs, Save goes through SaveAs with FileName. With no FileName it
            // does nothing and does not throw.
            if (_isSaved)
            {
                this._package.Save();
            }
            else if (!string.IsNullOrEmpty(this.FileName))
            {
                this.SaveAs(this.FileName);
            }
        }

        /// <summary>
        /// The save.
        /// </summary>
        /// <param name="password">
        /// The password.
        /// </param>
        public void Save(string password)
        {
            // This follows the same rule as Save(), and the password is passed on to the first
            // SaveAs.
            if (_isSaved)
            {
                this._package.Save(password);
            }
            else if (!string.IsNullOrEmpty(this.FileName))
            {
                this.SaveAs(this.FileName, password);
            }
        }

        /// <summary>
        /// The lock column.
        /// </summary>
        /// <param name="sheetName">
        /// The sheet name.
        /// </param>
        /// <param name="columnRef">
        /// The column ref.
        /// </param>
        internal void LockColumn(string sheetName, int columnRef)
        {
            if (!this.Worksheets.ContainsKey(sheetName)) throw new ArgumentException("Worksheet with name does not exists: " + sheetName);

            // Excel enforces Locked only once the sheet is protected.
            this.Worksheets[sheetName].Column(columnRef).Style.Locked = true;
        }

        /// <summary>
        /// The lock cell.
        /// </summary>
        /// <param name="sheetName">
        /// The sheet name.
        /// </param>
        /// <param name="cellRef">
        /// The cell ref.
        /// </param>
        internal void LockCell(string sheetName, string cellRef)
        {
            if (!this.Worksheets.ContainsKey(sheetName)) throw new ArgumentException("Worksheet with name does not exists: " + sheetName);

            // cellRef is an address such as "B2", and a range address locks every cell in it.
            this.Worksheets[sheetName].Cells[cellRef].Style.Locked = true;
        }

        /// <summary>
        /// The unlock cell.
        /// </summary>
        /// <param name="sheetName">
        /// The sheet name.
        /// </param>
        /// <param name="cellRef">
        /// The cell ref.
        /// </param>
        internal void UnlockCell(string sheetName, string cellRef)
        {
            if (!this.Worksheets.ContainsKey(sheetName)) throw new ArgumentException("Worksheet with name does not exists: " + sheetName);

            // Unlocking lets the cell stay editable after the sheet is protected.
            this.Worksheets[sheetName].Cells[cellRef].Style.Locked = false;
        }

        /// <summary>
        /// The unlock column.
        /// </summary>
        /// <param name="sheetName">
        /// The sheet name.
        /// </param>
        /// <param name="columnRef">
        /// The column ref.
        /// </param>
        internal void UnlockColumn(string sheetName, int columnRef)
        {
            if (!this.Worksheets.ContainsKey(sheetName)) throw new ArgumentException("Worksheet with name does not exists: " + sheetName);

            // This clears Locked for the whole column, the same way LockColumn sets it.
            this.Worksheets[sheetName].Column(columnRef).Style.Locked = false;
        }

        /// <summary>
        /// The launch.
        /// </summary>
        public void Launch()
        {
            // Launch does nothing until this instance has saved. The file then opens through the
            // shell's handler for its extension.
            if (_isSaved)
            {
                Process.Start(new ProcessStartInfo(this.FileName));
            }
        }

        /// <summary>
        /// The dispose.
        /// </summary>
        public void Dispose()
        {
            // The finalizer is suppressed because the package has already been released here.
            this.Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// The dispose.
        /// </summary>
        /// <param name="disposing">
        /// The disposing.
        /// </param>
        protected virtual void Dispose(bool disposing)
        {
            // The flag makes repeat calls do nothing.
            if (!this.disposed)
            {
                // On the finalizer path the package is not touched, because it may already have
                // been finalized.
                if (disposing)
                {
                    this._package.Dispose();
                }

                this.disposed = true;
            }
        }

        /// <summary>
        /// The finalizer.
        /// </summary>
        ~EPPlusHelper()
        {
            // This runs only if Dispose was never called, and it releases no managed objects.
            this.Dispose(false);
        }
    }
}
