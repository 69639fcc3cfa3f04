/*
 * Drives a hidden Excel instance through COM interop to prepare a road project workbook. It opens
 * the file, checks the project and photometric folder cells on the first sheet, and reads macro
 * keywords from the config sheet. It then rewrites the data rows, unrolling cell macros, class
 * derating and photometric file masks into extra rows. All methods share one Excel application and
 * at most one open workbook, both held in fields, plus macro keyword fields that keep their values
 * from one workbook to the next. RP_openFile must precede the workbook methods, RP_setFileOutput
 * must precede RP_saveOutput, and RP_Parser_CleanUp comes last because it nulls the Excel field.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Windows;
using Microsoft.Office.Interop.Excel;
using RoadPlus.Models;

using app = System.Windows.Application;
using excelApp = Microsoft.Office.Interop.Excel.Application;

namespace RoadPlus
{
    public partial class RP_Parser
    {
        #region ENUMS

        /// <summary>
        /// Turns a user-facing choice into the name of the matching enum member: FindInRange looks
        /// the text up in a named range of the config sheet, and the number it returns is cast to
        /// the enum. For example, if the "Senso_Unico" lookup returns 2, the result is the name of
        /// the ESenso_Unico member with value 2, or "2" if no member has that value. Only positive
        /// results are converted; any other result, or an enum type other than these three, gives
        /// an empty string.
        /// </summary>
        private string toDevString(Type MyEnumType, string userString)
        {
            string outString = "";

            if (MyEnumType == typeof(UserChoiceEnum.EArea_IPEA))
            {
                int index = SuppFuncs.FindInRange(m_myWorkbook, Globals.k_configSheet, "Area_IPEA", userString);

                if (index > 0)
                {
                    outString = ((UserChoiceEnum.EArea_IPEA)index).ToString();
                }
            }
            else if (MyEnumType == typeof(UserChoiceEnum.EDisposizione))
            {
                int index = SuppFuncs.FindInRange(m_myWorkbook, Globals.k_configSheet, "Disposizione", userString);

                if (index > 0)
                {
                    outString = ((UserChoiceEnum.EDisposizione)index).ToString();
                }
            }
            else if (MyEnumType == typeof(UserChoiceEnum.ESenso_Unico))
            {
                int index = SuppFuncs.FindInRange(m_myWorkbook, Globals.k_configSheet, "Senso_Unico", userString);

                if (index > 0)
                {
                    outString = ((UserChoiceEnum.ESenso_Unico)index).ToString();
                }
            }

            return outString;
        }
        #endregion ENUMS

        #region Construction and Cleanup

        /// <summary>
        /// Starts a new Excel process for this parser; no workbook or output path exists until
        /// RP_openFile and RP_setFileOutput are called.
        /// </summary>
        public RP_Parser()
        {
            // Create the instance
            m_myExcelApp = new excelApp();
            // Hidden at start; RP_Parser_CleanUp reads this flag to choose between quitting Excel
            // and leaving it running for the user.
            m_myExcelApp.Visible = false;
            m_myWorkbook = null;
            m_fileOut = null;
            m_savePdf = false;
        }

        /// <summary>
        /// Drops the COM references held by the parser. A hidden Excel counts as a background run,
        /// so the workbook is closed without saving and Excel is quit. A visible Excel, shown
        /// through RP_showExcel, is left open with its workbook so the user can keep working, and
        /// only the references are released. Both paths null the Excel field, so no other method
        /// can be called afterwards.
        /// </summary>
        public void RP_Parser_CleanUp()
        {
            bool isBackCalc = false;

            // hide front end if it's a back calculation
            if (!m_myExcelApp.Visible)
            {
                isBackCalc = true;
            }

            if (isBackCalc)
            {
                // Lets Close and Quit run without any confirmation dialog.
                m_myExcelApp.DisplayAlerts = false;

                if (m_myWorkbook != null)
                {
                    // The false argument discards unsaved changes; writing the file is left to
                    // RP_saveOutput.
                    m_myWorkbook.Close(false, Type.Missing, Type.Missing);
                    SuppFuncs.releaseObject(m_myWorkbook);
                    m_myWorkbook = null;
                }

                m_myExcelApp.Quit();
                SuppFuncs.releaseObject(m_myExcelApp);
                m_myExcelApp = null;
            }
            else
            {
                if (m_myWorkbook != null)
                {
                    SuppFuncs.releaseObject(m_myWorkbook);
                    m_myWorkbook = null;
                }

                SuppFuncs.releaseObject(m_myExcelApp);
                m_myExcelApp = null;
            }
        }

        #endregion Construction and Cleanup

        #region Attori

        /// <summary>
        /// Writes the workbook to the path set by RP_setFileOutput and reopens it from there. It
        /// returns false without doing anything when no workbook is open or no path is set.
        /// Otherwise the result only tells whether a workbook is open after reopening; the
        /// OpenFileResult from RP_openFile, with its folder checks, is not inspected.
        /// </summary>
        public bool RP_saveOutput()
        {
            if (m_myWorkbook == null)
            {
                return false;
            }

            if (string.IsNullOrEmpty(m_fileOut))
            {
                return false;
            }

            Worksheet ws = (Worksheet)m_myWorkbook.Sheets[1];
            // Marks the first sheet as output; after reopening, RP_checkOpenedFile compares this
            // cell with Globals.INPUT_STRING to fill IsAnInputFile.
            ws.Range[Globals.k_xls_InOutText].Cells.Value = "Output";
            SuppFuncs.releaseObject(ws);

            // this operation erase the ws anchor, so can't work on the same file
            if (m_myWorkbook.FullName == m_fileOut)
            {
                m_myWorkbook.Save();
            }
            else
            {
                // SaveCopyAs writes the new file but leaves this workbook on its old path, so it
                // is closed below and the copy is opened in its place.
                m_myWorkbook.SaveCopyAs(m_fileOut);
            }

            m_myExcelApp.DisplayAlerts = false;
            // Closed without saving because the marked text is already in the written file.
            m_myWorkbook.Close(false, Type.Missing, Type.Missing);
            SuppFuncs.releaseObject(m_myWorkbook);
            m_myWorkbook = null;

            m_myExcelApp.DisplayAlerts = true;

            RP_openFile(m_fileOut);

            return (m_myWorkbook != null);
        }

        public void RP_setFileOutput(string fileOut)
        {
            // Only stores the path; nothing is written until RP_saveOutput.
            m_fileOut = fileOut;
        }

        // function is not managed (throws exception if excel cannot be displayed (deleted form excel window)
        public void RP_showExcel(bool bShow)
        {
            // Also selects the cleanup path: while Excel is visible, RP_Parser_CleanUp leaves it
            // running.
            m_myExcelApp.Visible = bShow;
        }

        /// <summary>
        /// Open the excel in the application
        /// </summary>
        /// <param name="excelFileToOpen"></param>
        /// <returns></returns>
        public RoadPlus.Models.OpenFileResult RP_openFile(string excelFileToOpen)
        {
            // Missing.Value lets the optional Open arguments keep Excel's defaults.
            object missing = System.Reflection.Missing.Value;

            // Only one workbook is held at a time; the previous one is closed and its unsaved
            // changes are discarded.
            if (m_myWorkbook != null)
            {
                m_myWorkbook.Close(false, Type.Missing, Type.Missing);
                SuppFuncs.releaseObject(m_myWorkbook);
                m_myWorkbook = null;
            }

            // Opens read-write and editable, without updating external links and without adding
            // the file to Excel's recent list.
            m_myWorkbook = m_myExcelApp.Workbooks.Open(
                excelFileToOpen,
                0,
                false,
                5,
                missing,
                missing,
                false,
                XlPlatform.xlWindows,
                missing,
                true,
                false,
                missing,
                false,
                false,
                false);

            // let the program parse now the evaluation
            return RP_checkOpenedFile();
        }

        /// <summary>
        /// Validates the open workbook and refreshes settings from it. Succeeded is set only when
        /// both folders exist and at least one data row is present; every early return hands back
        /// the new OpenFileResult as constructed. Along the way it writes the normalized folder
        /// paths back to the sheet and updates the macro keyword fields, which is why
        /// RP_expandMacro calls it first.
        /// </summary>
        public RoadPlus.Models.OpenFileResult RP_checkOpenedFile()
        {
            var res = new RoadPlus.Models.OpenFileResult();

            if (m_myWorkbook == null)
            {
                return res;
            }

            // Kept so the interactive state can be restored once the sheet reads and writes are
            // done, before any warning box appears.
            bool wasInteractive = m_myExcelApp.Interactive;
            if (!SuppFuncs.tryDisableExcel(m_myExcelApp))
            {
                return res;
            }

            /**********************************************************/
            // Trim Folder Config

            Worksheet ws = (Worksheet)m_myWorkbook.Sheets[1];
            string projFolder = SuppFuncs.getCellString(ws, Globals.k_xls_pathProjects);
            string photmFolder = SuppFuncs.getCellString(ws, Globals.k_xls_pathPhotoms);
            string inOutText = SuppFuncs.getCellString(ws, Globals.k_xls_InOutText);

            projFolder = projFolder.Trim();
            photmFolder = photmFolder.Trim();

            // A trailing backslash is required because later code builds paths by plain
            // concatenation, for example photmFolder + "sub\\" + file name. A blank cell stays
            // blank, so the folder check below rejects it.
            if (projFolder != "" && !projFolder.EndsWith("\\"))
            {
                projFolder += "\\";
            }

            if (photmFolder != "" && !photmFolder.EndsWith("\\"))
            {
                photmFolder += "\\";
            }

            // update anchors
            ws.Range[Globals.k_xls_pathProjects].Value = projFolder;
            ws.Range[Globals.k_xls_pathPhotoms].Value = photmFolder;

            int firstLine = Globals.k_xls_firstRow;
            // The data block runs from the fixed first row to the last used row of the reference
            // column; a last row below the first row means there is no data.
            int lastLine = SuppFuncs.GetLastRow(ws, Globals.k_xls_Col_for_GetLastRow);

            SuppFuncs.releaseObject(ws);

            /************************************************************/
            // Update Info About Macro
            ws = m_myWorkbook.Worksheets[Globals.k_configSheet];
            // A blank separator cell keeps the current value, which is "|" unless an earlier
            // workbook changed it.
            string newText = SuppFuncs.getCellString(ws, Globals.k_xls_Macro_FldSep);
            if (!string.IsNullOrWhiteSpace(newText))
            {
                m_Macro_FldSep = newText;
            }

            string macrFor_To = SuppFuncs.getCellString(ws, Globals.k_xls_MacroFor_To);
            string macrFor_Step = SuppFuncs.getCellString(ws, Globals.k_xls_MacroFor_Step);

            // To and Step are replaced only as a pair, so a half-filled config keeps the previous
            // keywords. From is read along with them and may come back blank; SplitMacro then
            // matches an empty From at position 0 with zero length, so the start value becomes the
            // text before To.
            if (!string.IsNullOrWhiteSpace(macrFor_To) && !string.IsNullOrWhiteSpace(macrFor_Step))
            {
                m_MacroFor_To = macrFor_To;
                m_MacroFor_Step = macrFor_Step;
                m_MacroFor_From = SuppFuncs.getCellString(ws, Globals.k_xls_MacroFor_From);
            }
            SuppFuncs.releaseObject(ws);

            /**********************************************************/
            // Check every Project Drawing Line

            m_myExcelApp.Interactive = wasInteractive;

            if (!Directory.Exists(projFolder))
            {
                // tell if doesn't exist
                System.Windows.MessageBox.Show(app.Current.MainWindow, "Project Folder is not valid.\nCheck the cell Q3", "Warning", MessageBoxButton.OK, MessageBoxImage.Warning);
                return res;
            }

            if (!Directory.Exists(photmFolder))
            {
                // tell if doesn't exist
                System.Windows.MessageBox.Show(app.Current.MainWindow, "Photometric Folder is not valid.\nCheck the cell Q4", "Warning", MessageBoxButton.OK, MessageBoxImage.Warning);
                return res;
            }

            if (lastLine < firstLine)
            {
                System.Windows.MessageBox.Show(app.Current.MainWindow,
                    $"Data not found in the Excel sheet.\nProject data must start from line {firstLine}", "Warning", MessageBoxButton.OK, MessageBoxImage.Warning);
                return res;
            }

            // Save results
            res.IsAnInputFile = inOutText.ToUpper() == Globals.INPUT_STRING;
            res.Succeeded = true;

            return res;
        }

        // function works only if configuration is correct (Q3 and Q4 in the first sheet)
        public bool RP_expandMacro()
        {
            // Rewrites the first sheet in three passes over the data rows: cell macros, then class
            // derating, then photometric file masks. Each pass may add rows and raises lastLine so
            // the end of the block keeps up with them, and later passes see the rows added by
            // earlier ones. A failure in a row is written to the log column instead of stopping
            // the run. The method returns false only when no workbook is open, the check fails, or
            // Excel can't be disabled.
            if (m_myWorkbook == null)
            {
                return false;
            }

            // check if the problem is about the directories
            if (!RP_checkOpenedFile().Succeeded)
            {
                return false;
            }

            // Previous func restores excel, so it must be disabled again
            if (!SuppFuncs.tryDisableExcel(m_myExcelApp))
            {
                return false;
            }

            // do an expansion of all macros
            System.Windows.Forms.Cursor.Current = System.Windows.Forms.Cursors.WaitCursor;

            Worksheet ws = (Worksheet)m_myWorkbook.Sheets[1];
            int firstLine = Globals.k_xls_firstRow;
            int lastLine = SuppFuncs.GetLastRow(ws, Globals.k_xls_Col_for_GetLastRow);

            // Expand Macro For
            for (int currentLine = firstLine; currentLine <= lastLine; currentLine++)
            {
                // Clears the log cell so it shows only this run's problems.
                ws.Cells[currentLine, Globals.k_xls_OUT_Log] = "";

                string position = SuppFuncs.getCellString(ws, currentLine, Globals.k_xls_DesiredProjectName);

                // generate a position based on other columns
                if (position == "" || position.EndsWith("\\"))
                {
                    position += SuppFuncs.getCellString(ws, currentLine, Globals.k_xls_Sezione) + "-" + SuppFuncs.getCellString(ws, currentLine, Globals.k_xls_Via) + "-" + SuppFuncs.getCellString(ws, currentLine, Globals.k_xls_Tratto);
                    position = SuppFuncs.GetValidPathName(position);
                    ws.Cells[currentLine, Globals.k_xls_DesiredProjectName] = position;
                }

                foreach (string colChar in Globals.k_macroCols)
                {
                    // get text
                    string cellAdr = colChar + currentLine.ToString();

                    try
                    {
                        string newText = SuppFuncs.getCellString(ws, cellAdr);

                        // SplitMacro returns the value for this cell and leaves in newText
                        // whatever the next row should receive.
                        object prValue = SplitMacro(ref newText);

                        if (!string.IsNullOrEmpty(newText))
                        {
                            // if we are on a line that already contains data in the other columns (x, y, z, j)
                            // than we should insert information in a new line and leave the existing one as it is
                            if (SuppFuncs.WorksheetDupLine(currentLine, ws))
                            {
                                // The remainder goes to the same column of the next row, and
                                // lastLine grows so the loop later reaches that row and expands it
                                // again, one value per row. For example, "1To3Step1" leaves 1 here
                                // and "2To3Step1" below; that row gives 2 and passes on "3", which
                                // gives 3.
                                string adr = colChar + (currentLine + 1);
                                ws.Range[adr].Value = newText;
                                lastLine++;
                            }
                        }

                        // A number that parses is stored as a double, so Excel keeps it as a
                        // numeric cell.
                        ws.Range[cellAdr].Value = prValue;
                    }
                    catch (Exception)
                    {
                        // The column letter shows which macro failed; the remaining columns of the
                        // row are still processed.
                        ws.Cells[currentLine, Globals.k_xls_OUT_Log] = "Macro Problem in Column " + colChar;
                    }

                    // Range.Show scrolls the window to the cell just written.
                    ws.Range[cellAdr].Show();
                }
            }

            // Insert declassed lines
            List<RoadClass> allClass = getClassList();
            for (int currentLine = firstLine; currentLine <= lastLine; currentLine++)
            {
                try
                {
                    string numRowsToAdd = SuppFuncs.getCellString(ws, currentLine, Globals.k_macroDeclassamentoClasseCol);

                    int rowsToAdd = 0;
                    // A blank cell is skipped. Any non-blank text reaches int.Parse, and text that
                    // isn't an integer throws into the catch below, which logs the row.
                    if (string.IsNullOrEmpty(numRowsToAdd) && !int.TryParse(numRowsToAdd, System.Globalization.NumberStyles.Number, System.Globalization.CultureInfo.CurrentCulture.NumberFormat, out rowsToAdd))
                    {
                        continue;
                    }

                    int iterate = int.Parse(numRowsToAdd);
                    // Each step moves the row one class further; the class is read again each time
                    // because the previous step may have moved currentLine onto a copied row.
                    for (int j = iterate; j > 0; j--)
                    {
                        string currentClass = SuppFuncs.getCellString(ws, currentLine, Globals.k_macroClasseCol);
                        // A class missing from the list gives index -1, so the candidate is the
                        // first entry, and reading actualClass.MainArea throws into the catch and
                        // logs the row.
                        var actualClass = allClass.Where(u => u.Description == currentClass).FirstOrDefault();
                        var index = allClass.IndexOf(actualClass);
                        RoadClass nextClass = null;

                        // The next class must be the following entry of the list and share its
                        // MainArea; at the end of an area nextClass stays null and the remaining
                        // steps change nothing.
                        if (index + 1 < allClass.Count)
                        {
                            var candidate = allClass[index + 1];
                            if (candidate.MainArea == actualClass.MainArea)
                            {
                                nextClass = candidate;
                            }
                        }

                        // Trace: class M3 with count 2, followed in the list by M4 and M5 in the
                        // same area. The row keeps M3 with count 0, and a copy gets M4 with count
                        // 1. The next step copies that row and writes M5 with count 0, so the rows
                        // read M3, M4 and M5, each with count 0.
                        if (nextClass != null)
                        {
                            // The original row keeps its class with count 0, so when the outer
                            // loop reaches it again nothing more happens.
                            ws.Cells[currentLine, Globals.k_macroDeclassamentoClasseCol] = "0";
                            if (SuppFuncs.WorksheetDupLine(currentLine, ws))
                            {
                                lastLine++;
                                currentLine++;
                            }

                            ws.Cells[currentLine, Globals.k_macroDeclassamentoClasseCol] = $"{j - 1}";
                            ws.Cells[currentLine, Globals.k_macroClasseCol] = nextClass.Description;
                        }
                    }
                }
                catch (Exception)
                {
                    ws.Cells[currentLine, Globals.k_xls_OUT_Log] = "Check the class derating column";
                }
            }

            // Taken from the first sheet after RP_checkOpenedFile added the trailing backslash.
            string photmFolder = SuppFuncs.getCellString(ws, Globals.k_xls_pathPhotoms);

            // Insert lines of multiple photometric files if exists
            for (int currentLine = firstLine; currentLine <= lastLine; currentLine++)
            {
                try
                {
                    // no photometric or not a line with actual data
                    bool isNotAnUsefulLine = string.IsNullOrWhiteSpace(SuppFuncs.getCellString(ws, currentLine, "X"));

                    string searchFor = SuppFuncs.getCellString(ws, currentLine, Globals.k_macroFotCol);

                    // A data row with no mask takes every file in the photometric folder.
                    if (string.IsNullOrWhiteSpace(searchFor) && !isNotAnUsefulLine)
                    {
                        searchFor = "*.*";
                    }

                    // A row with neither X nor AE has nothing to expand.
                    if (string.IsNullOrWhiteSpace(searchFor))
                    {
                        continue;
                    }

                    // The mask may include a subfolder: "sub\*.ies" splits into "sub\" and
                    // "*.ies", and the subfolder is kept in front of every file name written back.
                    string curPosition = Path.GetDirectoryName(searchFor);

                    if (curPosition != "")
                    {
                        curPosition += "\\";
                    }

                    string justName = Path.GetFileName(searchFor);

                    // A mask ending in a backslash names only a folder, so all of its files are
                    // taken.
                    if (justName == "")
                    {
                        justName = "*.*";
                    }

                    // A missing folder makes GetFiles throw, which the catch turns into the log
                    // message.
                    DirectoryInfo folder = new DirectoryInfo(photmFolder + curPosition);

                    int filesProcessed = 0;
                    // The first match overwrites the mask in this row, and each later match goes
                    // into a row added by WorksheetDupLine. currentLine moves along with them, so
                    // the outer loop resumes after the last inserted row and doesn't expand them
                    // again. When nothing matches, the mask stays in the cell.
                    foreach (FileInfo file in folder.GetFiles(justName))
                    {
                        filesProcessed++;
                        if (filesProcessed > 1)
                        {
                            // if we are on a line that already contains data in the other columns (x, y, z, j)
                            // than we should insert information in a new line and leave the existing one as it is
                            if (SuppFuncs.WorksheetDupLine(currentLine, ws))
                            {
                                lastLine++;
                                currentLine++;
                            }
                        }
                        ws.Cells[currentLine, Globals.k_macroFotCol] = curPosition + file.Name;
                    }
                }
                catch (Exception)
                {
                    ws.Cells[currentLine, Globals.k_xls_OUT_Log] = "Check the Photometric Folder or Files";
                }
            }

            System.Windows.Forms.Cursor.Current = System.Windows.Forms.Cursors.Default;
            SuppFuncs.releaseObject(ws);
            // Hands Excel back to the user as interactive once every pass has finished.
            m_myExcelApp.Interactive = true;

            return true;
        }

        /// <summary>
        /// Builds the ordered road class list from the config sheet, reading the class column from
        /// row 2 until tryGetCellString returns false. Each name is split at its first digit:
        /// MainArea is the text before that digit and Description is the whole name, so "M3" gives
        /// area "M". Index resets to 0 when an entry's MainArea differs from the previous entry's,
        /// and otherwise increments.
        /// </summary>
        private List<RoadClass> getClassList()
        {
            Worksheet cfgWs = (Worksheet)m_myWorkbook.Sheets[Globals.k_configSheet];

            List<RoadClass> out_ClassList = new List<RoadClass>();

            string className = string.Empty;
            int lastClassIndex = 0;
            const int cfgDecalStart = 2;
            for (int row = cfgDecalStart; SuppFuncs.tryGetCellString(cfgWs, $"{Globals.k_config_classListCol}{row}", out className); row++)
            {
                RoadClass newRoadClass = new RoadClass();
                var mainAreaFound = false;
                foreach (var c in className)
                {
                    if (Char.IsNumber(c))
                    {
                        // MainArea is fixed at the first digit only; later digits, as in "M12",
                        // leave it unchanged.
                        if (!mainAreaFound && String.IsNullOrEmpty(newRoadClass.MainArea))
                        {
                            newRoadClass.MainArea = newRoadClass.Description;
                            mainAreaFound = true;
                        }
                    }

                    newRoadClass.Description += c;
                }

                if (out_ClassList.Any() && newRoadClass.MainArea != out_ClassList.Last().MainArea)
                {
                    lastClassIndex = 0;
                }
                else
                {
                    lastClassIndex++;
                }

                newRoadClass.Index = lastClassIndex;

                out_ClassList.Add(newRoadClass);
            }

            return out_ClassList;
        }

        /// <summary>
        /// Expand the input string following the macro Do in Excel file
        /// </summary>
        /// <param name="macroStr"></param>
        /// <returns>the value for the current cell</returns>
        private object SplitMacro(ref string macroStr)
        {
            macroStr = macroStr.Trim();
            if (string.IsNullOrWhiteSpace(macroStr))
            {
                return string.Empty;
            }

            object retValue;
            // trovo fino al primo separatore
            int p = macroStr.IndexOf(m_Macro_FldSep);
            string macroStat;
            string macroDinamic;

            if (p < 0)
            {
                macroStat = macroStr;
                macroDinamic = string.Empty;
            }
            else
            {
                macroStat = macroStr.Substring(0, p);
                macroDinamic = macroStr.Substring(p + m_Macro_FldSep.Length);
            }

            int ptrToMacroFor_from = -1;
            int ptrToMacroFor_from_LastChar = -1;

            int ptrToMacroFor_to = -1;
            int ptrToMacroFor_to_LastChar = -1;

            int ptrToMacroFor_step = -1;
            int ptrToMacroFor_step_LastChar = -1;

            // The keywords are matched ignoring case and in order: To is searched only after From,
            // and Step only after To. When From is absent, the search for To starts at the
            // beginning of the text.
            ptrToMacroFor_from = macroStat.IndexOf(m_MacroFor_From, 0, System.StringComparison.OrdinalIgnoreCase);
            ptrToMacroFor_from_LastChar = ptrToMacroFor_from >= 0 ? ptrToMacroFor_from + m_MacroFor_From.Length : 0;

            ptrToMacroFor_to = macroStat.IndexOf(m_MacroFor_To, ptrToMacroFor_from_LastChar, System.StringComparison.OrdinalIgnoreCase);
            ptrToMacroFor_to_LastChar = ptrToMacroFor_to >= 0 ? ptrToMacroFor_to + m_MacroFor_To.Length : ptrToMacroFor_from_LastChar;

            ptrToMacroFor_step = macroStat.IndexOf(m_MacroFor_Step, ptrToMacroFor_to_LastChar, System.StringComparison.OrdinalIgnoreCase);
            ptrToMacroFor_step_LastChar = ptrToMacroFor_step >= 0 ? ptrToMacroFor_step + m_MacroFor_Step.Length : ptrToMacroFor_to_LastChar;

            // Without both To and Step the text is a plain value. It is consumed whole, so only
            // the dynamic remainder is carried over.
            if (ptrToMacroFor_to < 0 || ptrToMacroFor_step < 0)
            {
                double valueDouble;
                if (double.TryParse(macroStat, out valueDouble))
                {
                    retValue = valueDouble;
                }
                else
                {
                    retValue = macroStat;
                }
                macroStat = string.Empty;
            }
            else
            {
                int beginExtrac = 0;

                if (ptrToMacroFor_from >= 0)
                {
                    beginExtrac = ptrToMacroFor_from_LastChar;
                }

                // "From1To3Step1" splits into "1", "3" and "1"; without From, the start value is
                // everything before To.
                string strValue_from = macroStat.Substring(beginExtrac, ptrToMacroFor_to - beginExtrac);
                string strValue_to = macroStat.Substring(ptrToMacroFor_to_LastChar, ptrToMacroFor_step - ptrToMacroFor_to_LastChar);
                string strValue_step = macroStat.Substring(ptrToMacroFor_step_LastChar);

                double valueToStoreNow_from;
                double valueToStoreNow_to;
                double valueToStoreNow_step;

                // Equal start and end are accepted with any step. Otherwise the step must move
                // toward the end value, so a zero step or one pointing away keeps the text as a
                // literal value.
                if (!double.TryParse(strValue_from, out valueToStoreNow_from) ||
                    !double.TryParse(strValue_to, out valueToStoreNow_to) ||
                    !double.TryParse(strValue_step, out valueToStoreNow_step) ||
                    !((valueToStoreNow_from < valueToStoreNow_to && valueToStoreNow_step > 0) ||
                      (valueToStoreNow_from > valueToStoreNow_to && valueToStoreNow_step < 0) ||
                      valueToStoreNow_from == valueToStoreNow_to))
                {
                    // incorrect value or step. ignore the macro For
                    retValue = macroStat;
                    macroStat = string.Empty;
                }
                else
                {
                    retValue = valueToStoreNow_from;

                    valueToStoreNow_from += valueToStoreNow_step;

                    // check if if the last value to be created
                    if ((valueToStoreNow_from < valueToStoreNow_to && valueToStoreNow_step > 0) ||
                        (valueToStoreNow_from > valueToStoreNow_to && valueToStoreNow_step < 0))
                    {
                        // The rebuilt macro drops any From keyword and writes To and Step with the
                        // configured spelling.
                        macroStat = valueToStoreNow_from.ToString() + m_MacroFor_To + strValue_to + m_MacroFor_Step + strValue_step;
                    }
                    else if (valueToStoreNow_from == valueToStoreNow_to)
                    {
                        // Landing exactly on the end value leaves only that value, which the next
                        // row takes as a plain value.
                        macroStat = strValue_to;
                    }
                    else if (
                        (valueToStoreNow_from > valueToStoreNow_to && valueToStoreNow_step > 0) ||
                        (valueToStoreNow_from < valueToStoreNow_to && valueToStoreNow_step < 0))
                    {
                        // Overshooting ends the sequence: "0To10Step4" yields 0, 4 and 8, then 12
                        // passes 10, so 10 itself is never written.
                        macroStat = string.Empty;
                    }
                }
            }

            // The separator is put back only when both parts are non-empty, so a finished sequence
            // hands the next row the following item directly.
            if (!string.IsNullOrEmpty(macroStat) && !string.IsNullOrEmpty(macroDinamic))
            {
                macroStr = macroStat + m_Macro_FldSep + macroDinamic;
            }
            else
            {
                macroStr = macroStat + macroDinamic;
            }

            return retValue;
        }

        #endregion Attori

        #region Cell Value Helpers

        /// <summary>
        /// Returns the value's text, or defValue when the cell value is null.
        /// </summary>
        private static string myGetVal_string(dynamic value, string defValue)
        {
            if (value != null)
            {
                return value.ToString();
            }

            return defValue;
        }

        /// <summary>
        /// A boxed double, the usual form of a numeric Excel cell, converts directly. Anything else
        /// falls back to parsing its text, and text that doesn't parse gives defValue.
        /// </summary>
        private static double myGetVal_double(dynamic value, double defValue)
        {
            try
            {
                return (double)value;
            }
            catch
            {
                double result;
                string tmp = myGetVal_string(value, defValue.ToString());
                if (double.TryParse(tmp, out result))
                {
                    return result;
                }
            }
            return defValue;
        }

        #endregion Cell Value Helpers

        #region  Parameter Definition

        /// <summary>
        /// The single Excel process owned by this parser; RP_Parser_CleanUp releases it and sets
        /// the field to null.
        /// </summary>
        private excelApp m_myExcelApp;
        /// <summary>
        /// The only workbook held at a time; RP_openFile replaces it and RP_saveOutput reopens it
        /// from the output path.
        /// </summary>
        private Workbook m_myWorkbook;
        private string m_fileOut;

        public bool m_savePdf;

        /// <summary>
        /// Splits a macro cell into the item evaluated now and the rest carried to the next row;
        /// RP_checkOpenedFile overrides it from the config sheet.
        /// </summary>
        private string m_Macro_FldSep = "|";

        /// <summary>
        /// Keywords of the For macro, matched ignoring case by SplitMacro; RP_checkOpenedFile
        /// replaces them from the config sheet.
        /// </summary>
        private string m_MacroFor_From = "From";
        private string m_MacroFor_To = "To";
        private string m_MacroFor_Step = "Step";

        #endregion Parameter Definition
    }
}
