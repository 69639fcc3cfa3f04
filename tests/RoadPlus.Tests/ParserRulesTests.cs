/*
 * Calls private RP_Parser methods through reflection and checks them against workbooks built on
 * disk with ClosedXML. Each test gets a new temporary folder, which the constructor creates and
 * Dispose deletes with its contents. OpenWorkbook writes an input file there and gives the opened
 * workbook to the parser by setting its private workbook field; getClassList and
 * setDataOutput_rowExcel then read from or write to that workbook. SplitMacro needs no workbook:
 * the test feeds it its own remaining text, call after call. The result test saves a copy and
 * opens it again, so its checks see what reached the file.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Reflection;
using ClosedXML.Excel;
using Microsoft.Office.Interop.Excel;
using OxyCalcLibrary;
using RoadPlus.Models;
using Xunit;

namespace RoadPlus.Tests
{
    /// <summary>
    /// The private rules that Expand Macro and Do Calc rest on, called by reflection on a parser that
    /// starts on the Excel stand-in with the default words From, To, Step and separator |.
    /// </summary>
    public class ParserRulesTests : IDisposable
    {
        /// <summary>
        /// Only non-public instance members are matched. If a private method or field is renamed or
        /// made static, GetMethod or GetField returns null and the call on it throws a
        /// NullReferenceException.
        /// </summary>
        private const BindingFlags Private = BindingFlags.NonPublic | BindingFlags.Instance;
        /// <summary>
        /// The folder name is random for each instance, and xUnit builds a new instance for each
        /// test, so tests do not share files.
        /// </summary>
        private readonly string folder = Path.Combine(Path.GetTempPath(), "RoadPlus.Tests." + Path.GetRandomFileName());
        /// <summary>
        /// OpenWorkbook reads the Excel application out of this parser's m_myExcelApp field, so
        /// constructing the parser must already have set that field.
        /// </summary>
        private readonly RP_Parser parser = new RP_Parser();

        public ParserRulesTests() => Directory.CreateDirectory(folder);

        public void Dispose() => Directory.Delete(folder, true);

        /// <summary>
        /// When the caller passes an existing object[], that same array reaches Invoke, and Invoke
        /// copies a by-ref parameter's new value back into it. The SplitMacro loop depends on this.
        /// </summary>
        private object Call(string method, params object[] args) => typeof(RP_Parser).GetMethod(method, Private).Invoke(parser, args);

        /// <summary>A workbook whose Cfg sheet lists ME3a, ME4a, S1 from I2 down, opened as RP_openFile opens it.</summary>
        private Workbook OpenWorkbook()
        {
            string path = Path.Combine(folder, "input.xlsx");
            using (var book = new XLWorkbook())
            {
                // Roads is added first, so Sheets[1] in the result test refers to it.
                book.AddWorksheet("Roads");
                IXLWorksheet cfg = book.AddWorksheet("Cfg");
                cfg.Cell("I2").Value = "ME3a";
                cfg.Cell("I3").Value = "ME4a";
                cfg.Cell("I4").Value = "S1";
                // The using block disposes the ClosedXML book once it is saved, so the Open below
                // reads the file fresh instead of sharing this object.
                book.SaveAs(path);
            }

            object missing = Missing.Value;
            var excel = (Microsoft.Office.Interop.Excel.Application)typeof(RP_Parser).GetField("m_myExcelApp", Private).GetValue(parser);
            Workbook workbook = excel.Workbooks.Open(path, 0, false, 5, missing, missing, false, XlPlatform.xlWindows,
                missing, true, false, missing, false, false, false);
            // Without this the parser's workbook field stays unset, and getClassList and
            // setDataOutput_rowExcel have no workbook to read or write.
            typeof(RP_Parser).GetField("m_myWorkbook", Private).SetValue(parser, workbook);
            return workbook;
        }

        [Fact]
        public void SplitMacroGivesEachValueOfTheCellInOrder()
        {
            // A series runs from From to To by Step. It includes To when a step lands on it (30,
            // 40, 50), stops short of To otherwise (30, 40 for To 45), may run downward with a
            // negative Step, and may leave out the leading From. Values before a | come first, in
            // order. A Step that moves away from To, or a missing Step, gives the whole text back
            // as one string, the same as plain text. Numbers come back as double.
            var cases = new (string macro, object[] values)[]
            {
                ("From 30 To 50 Step 10", new object[] { 30.0, 40.0, 50.0 }),
                ("From 50 To 30 Step -10", new object[] { 50.0, 40.0, 30.0 }),
                ("9|10|From 1 To 2 Step 1", new object[] { 9.0, 10.0, 1.0, 2.0 }),
                ("30 To 45 Step 10", new object[] { 30.0, 40.0 }),
                ("From 40 To 30 Step 10", new object[] { "From 40 To 30 Step 10" }),
                ("From 1 To 2", new object[] { "From 1 To 2" }),
                ("ME3a", new object[] { "ME3a" }),
            };

            foreach (var (macro, expected) in cases)
            {
                var values = new List<object>();
                var args = new object[] { macro };
                // Bounded, so a series that never ends fails instead of hanging.
                while (!string.IsNullOrEmpty((string)args[0]) && values.Count <= expected.Length)
                {
                    // Each call returns the next value and leaves the rest of the text in args[0];
                    // the loop condition ends the cell once that is null or empty.
                    values.Add(Call("SplitMacro", args));
                }
                // Elements are compared with object equality, so 30.0 must come back as a double;
                // an int 30 or the string "30" would fail.
                Assert.Equal(expected, values);
            }
        }

        [Fact]
        public void ClassListKeepsCfgOrderWithTheTextBeforeTheFirstDigitAsMainArea()
        {
            OpenWorkbook();

            // The classes come in Cfg row order. Each MainArea is the description up to its first
            // digit: ME3a gives ME, S1 gives S.
            var classes = (List<RoadClass>)Call("getClassList");

            Assert.Equal(new[] { "ME3a", "ME4a", "S1" }, classes.Select(c => c.Description));
            Assert.Equal(new[] { "ME", "ME", "S" }, classes.Select(c => c.MainArea));
        }

        [Fact]
        public void ResultRowKeepsItsColumnsInBothEnergyBranches()
        {
            Workbook workbook = OpenWorkbook();
            // AL14:ED15 on Roads spans 97 columns (AL is column 38, ED is column 134), and that
            // count is passed to the parser as the width of one result row.
            Microsoft.Office.Interop.Excel.Range outRange = ((Worksheet)workbook.Sheets[1]).Range["AL14", "ED15"];
            // energiaCalcType stays 0 here, so this row takes the IPEA/IPEI branch; rd18 sets it
            // to 1.
            var ipei = new roadDataOutput { lts4DprojectName = "A-Via Roma-1", ipea_Area = "eAI_Strade_ME", ipei_PotenzaAddiz = 12.5, i_su_h = 3.75 };
            var rd18 = new roadDataOutput
            {
                lts4DprojectName = "B-Via Po-2", energiaCalcType = 1, rd18_EMed = 17.5,
                rd18_EE = 0.8, rd18_EE_Check = true, rd18_Pu = 1.2, rd18_Pu_Check = false, i_su_h = 4,
            };

            // The row argument is 1-based within outRange, so 1 writes sheet row 14 and 2 writes
            // row 15.
            Call("setDataOutput_rowExcel", ipei, 1, outRange.Columns.Count, outRange);
            Call("setDataOutput_rowExcel", rd18, 2, outRange.Columns.Count, outRange);
            string saved = Path.Combine(folder, "output.xlsx");
            // The assertions read the saved copy, not the open workbook, so they test what
            // actually reached the file.
            workbook.SaveCopyAs(saved);

            using (var book = new XLWorkbook(saved))
            {
                IXLWorksheet sheet = book.Worksheet(1);
                Assert.Equal("A-Via Roma-1", sheet.Cell("AL14").GetString());
                Assert.Equal("B-Via Po-2", sheet.Cell("AL15").GetString());
                // DP is the 83rd column of the range (120 - 38 + 1); i_su_h is written there in
                // both branches.
                Assert.Equal(3.75, sheet.Cell("DP14").GetDouble());
                Assert.Equal(4, sheet.Cell("DP15").GetDouble());
                // Marc1_E_Med is left at -1 on both rows.
                Assert.True(sheet.Cell("AM14").IsEmpty() && sheet.Cell("AM15").IsEmpty());

                // DI and the columns after it change meaning with the branch: area text and
                // additional power on row 14, RD18 figures on row 15.
                Assert.Equal("eAI_Strade_ME", sheet.Cell("DI14").GetString());
                Assert.Equal(12.5, sheet.Cell("DM14").GetDouble());

                Assert.Equal(17.5, sheet.Cell("DI15").GetDouble());
                Assert.Equal(0.8, sheet.Cell("DK15").GetDouble());
                Assert.Equal(1.2, sheet.Cell("DL15").GetDouble());
                // Each RD18 check colours its value cell, light green when it passes and red when
                // it fails. Comparing ToArgb avoids Color equality, which also compares whether a
                // colour is named.
                Assert.Equal(Color.LightGreen.ToArgb(), sheet.Cell("DK15").Style.Fill.BackgroundColor.Color.ToArgb());
                Assert.Equal(Color.Red.ToArgb(), sheet.Cell("DL15").Style.Fill.BackgroundColor.Color.ToArgb());
            }
        }
    }
}
