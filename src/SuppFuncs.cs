using System;
using System.Windows;

namespace RoadPlus
{
    internal class SuppFuncs
    {
        /// <summary>
        /// Splits and recombines the path; when the input ends in a separator the file part is
        /// empty, so the separator is appended again to keep it marked as a directory. A blank
        /// path or a drive root has no folder part to split, so it is returned as it is.
        /// </summary>
        public static string GetValidPathName(string rawPathName)
        {
            if (String.IsNullOrWhiteSpace(rawPathName))
                return rawPathName;
            // this is needed to avoid paths with ".." which cannot be
            // browsed by openFileDialog or folderBrowserDialog
            // (and it is even impossible to delete)
            string sPath = System.IO.Path.GetDirectoryName(rawPathName);
            if (sPath == null)
                return rawPathName;
            string sFile = System.IO.Path.GetFileName(rawPathName);
            string sFullPath = System.IO.Path.Combine(sPath, sFile);
            if (!String.IsNullOrEmpty(sPath) && String.IsNullOrEmpty(sFile))
                sFullPath += System.IO.Path.DirectorySeparatorChar;
            return sFullPath;
        }

        // Translate Excel Columns from Letters (A,B,C,..AA,AB) to a numerical value
        // used when getting the values from the cells
        public static int GetColFromLetters(string sLettersIn)
        {
            // Handles one or two letters only, which covers every column named in Globals; for
            // example "AI" gives 1 * 26 + 9 = 35 and "ED" gives 5 * 26 + 4 = 134.
            string sLetters = sLettersIn.ToUpper();
            if (sLetters.Length == 1)
            {
                int iCAtoZ = 'A';
                return sLetters[0] - iCAtoZ + 1;
            }
            else
            {
                // The first letter counts whole blocks of 26 and the second letter the offset
                // within the block.
                return GetColFromLetters(new string(sLetters[0], 1)) * 26 +
                       GetColFromLetters(new string(sLetters[1], 1));
            }
        }

        // Strip initial zeros from a string
        public static string StripLeadingZeros(string sInput)
        {
            // remove initial zeros if any
            int q = 0;
            // An all-zero input such as "000" returns an empty string, and "0070" returns "70".
            while (q < sInput.Length && sInput[q] == '0')
                q++;
            return sInput.Substring(q);
        }
        // Get the last filled row in a Worksheet
        public static int GetLastRow(Microsoft.Office.Interop.Excel.Worksheet mySheet, Object rifCol = null)
        {
            // With no column given, the last cell of the used area is returned, which can be below
            // the real data if cells were formatted or cleared.
            if (rifCol == null)
            {
                // The easy case, works under most cases
                return mySheet.Cells.SpecialCells(
                    Microsoft.Office.Interop.Excel.XlCellType.xlCellTypeLastCell,
                    System.Reflection.Missing.Value).Row;
            }
            else
            {
                // Define the number of the last row
                int mxRows = mySheet.Rows.Count;
                // Get the Range Object of the last used Row
                // by Moving from the last row (using the correct Column) to the first empty one
                return mySheet.Cells[mxRows, rifCol].End(Microsoft.Office.Interop.Excel.XlDirection.xlUp).Row;
            }
        }
        // Excel WorkSheet operations: Duplicate a Range (a single row)
        public static bool WorksheetDupLine(int row, Microsoft.Office.Interop.Excel.Worksheet mySheet)
        {
            Object missing = System.Reflection.Missing.Value;
            try
            {
                Microsoft.Office.Interop.Excel.Range vRangeOrig = mySheet.Rows[row, missing];
                Microsoft.Office.Interop.Excel.Range vRangeNew = mySheet.Rows[row + 1, missing];
                // The inserted empty row is shifted in under the original, so the rows below move
                // down by one.
                vRangeNew.Insert(Microsoft.Office.Interop.Excel.XlInsertShiftDirection.xlShiftDown, missing);
                // After the insert, the old reference points one row lower, so row + 1 is
                // fetched again to target the new empty row.
                vRangeNew = mySheet.Rows[row + 1, missing];
                vRangeOrig.Copy(vRangeNew);
            } catch (Exception ex)
            {
                // Any failure is shown to the user and reported as false instead of being thrown.
                System.Windows.MessageBox.Show(ex.ToString());
                return false;
            }
            return true;
        }
        // Try to get the value of an Excel cell from its Name (A2-C2-AG15-AR4)
        public static string getCellFormula(Microsoft.Office.Interop.Excel.Worksheet mySheet, string cellName)
        {
            try
            {
                return mySheet.get_Range(cellName, System.Type.Missing).Formula;
            }
            catch
            { return ""; }
        }
        // Try to get the value of an Excel cell from its Name (A2-C2-AG15-AR4)
        public static string getCellString(Microsoft.Office.Interop.Excel.Worksheet mySheet, string cellName)
        {
            try
            {
                // An empty cell has a null value, so ToString throws and the empty string is
                // returned.
                return mySheet.get_Range(cellName, System.Type.Missing).get_Value(System.Type.Missing).ToString();
            }
            catch
            { return ""; }
        }
        // Try to get the value of an Excel cell from its Name (A2-C2-AG15-AR4)
        public static bool tryGetCellString(Microsoft.Office.Interop.Excel.Worksheet mySheet, string cellName, out string extractedValue)
        {
            bool readOk = true;
            try
            { extractedValue = mySheet.get_Range(cellName, System.Type.Missing).get_Value(System.Type.Missing).ToString(); }
            catch
            {
                extractedValue = string.Empty;
                readOk = false;
            }
            // Returns false both when the read fails and when the cell is empty, so a true result
            // always comes with text.
            return (readOk && !string.IsNullOrEmpty(extractedValue));
        }
        // Try to get the value of an Excel cell
        public static string getCellString(Microsoft.Office.Interop.Excel.Worksheet mySheet, Object rifRow, Object rifCol)
        {
            try
            {
                return mySheet.Cells[rifRow, rifCol].Value.ToString();
            }
            catch
            { return ""; }
        }
        public static bool isExcelEditing(Microsoft.Office.Interop.Excel.Application excelApp)
        {
            // If Excel is already non-interactive, this reports that no edit is in progress.
            if (!excelApp.Interactive) return false;
            try
            {
                // Excel refuses this change while a cell is being edited. If it succeeds, the next
                // line restores the user's control.
                excelApp.Interactive = false;
                excelApp.Interactive = true;
                return false;
            }
            catch
            {
                return true;
            }
        }
        public static bool tryDisableExcel(Microsoft.Office.Interop.Excel.Application excelApp)
        {
            System.Windows.MessageBoxResult exResult;
            // Retries until Excel accepts the change. Cancel returns false and leaves Excel
            // interactive.
            while (excelApp.Interactive)
            {
                try
                {
                    excelApp.Interactive = false;
                }
                catch  //...The message filter indicated that the application is busy. (Exception from HRESULT: 0x8001010A (RPC_E_SERVERCALL_RETRYLATER))".
                {
                    exResult = System.Windows.MessageBox.Show("Excel does not respond because it is busy, \n you are probably editing a cell in excel. \n Go back to Excel to check, then press OK to try again",
                        "", MessageBoxButton.OKCancel, MessageBoxImage.Warning);
                    if (exResult == MessageBoxResult.Cancel)
                        return false; // fail
                }
            }
            return true;
        }

        // In excel: Find the row that has a column with the desired name
        public static int FindInRange(Microsoft.Office.Interop.Excel.Workbook workbook, object sheetNumName, string RangeName, string searchVal)
        {
            Microsoft.Office.Interop.Excel.Worksheet sheet = (Microsoft.Office.Interop.Excel.Worksheet)workbook.Sheets[sheetNumName];
            // Get the value of a range of cells
            Microsoft.Office.Interop.Excel.Range rng = sheet.get_Range(RangeName, System.Type.Missing);
            // Excel returns a 1-based two-dimensional array, indexed by row and then by column.
            System.Array myvalues = (System.Array)rng.Cells.get_Value(System.Type.Missing);
            //Search for the row in the range containing the name we need
            int rowIndex = 0;
            // Scans column by column and stops at the first match. The result is the row position
            // within the range, not the sheet row, and 0 means not found.
            for (int colCounter = myvalues.GetLowerBound(1); colCounter <= myvalues.GetUpperBound(1); colCounter++)
            {
                for (int rowCounter = myvalues.GetLowerBound(0); rowCounter <= myvalues.GetUpperBound(0); rowCounter++)
                {
                    string tempVal = Convert.ToString(myvalues.GetValue(rowCounter, colCounter));
                    if (tempVal.Equals(searchVal,StringComparison.OrdinalIgnoreCase))
                    {
                        rowIndex = rowCounter;
                        break;
                    }
                }
                if (rowIndex != 0) break;
            }
            releaseObject(sheet);
            return rowIndex;
        }

        public static void releaseObject(object obj)
        {
            try
            {
                System.Runtime.InteropServices.Marshal.ReleaseComObject(obj);
                obj = null;
            }
            catch (Exception ex)
            {
                obj = null;
                MessageBox.Show("Unable to release the Object " + ex.ToString());
            }
            finally
            {
                // Forces a collection so that released COM wrappers let Excel drop its references.
                GC.Collect();
            }
        }

    } // end Class SuppFuncs
} // end Namespace RoadPlus
