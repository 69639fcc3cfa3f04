/*
 * Writes one result record into one row of an Excel range, one value per column from left to
 * right. setDataOutput_rowExcel keeps a running column index that is incremented before each
 * write. Numbers pass through positiveValToCell, so negative values become blank cells. Each
 * lighting section ends with two cells: a coloured check cell set by classCheckToCell, then the
 * class text from classCheckStrToCell. The energy block has two layouts chosen by energiaCalcType,
 * and both are seven columns wide, so the columns after them stay in the same place.
 */
using System;
using System.Windows;
using System.Windows.Markup;
using System.Windows.Controls;
using System.Windows.Media;
using Microsoft.Win32;
using Excel = Microsoft.Office.Interop.Excel;
using System.Runtime.CompilerServices;

using System.Security;

using OxyCalcLibrary;


namespace RoadPlus
{
    public partial class RP_Parser
    {

        /// <summary>
        /// Fills row `row` of myOutRange with 97 cells in a fixed order. Range.Cells indices are
        /// relative to the range's top-left cell, so row 1, column 1 is the range's first cell and
        /// not the sheet's. The column order is positional only: adding or removing a write moves
        /// every later value over by one.
        /// </summary>
        private void setDataOutput_rowExcel(OxyCalcLibrary.roadDataOutput myResults, int row,
                                         int numCol, ref Excel.Range myOutRange)
        {
            // Starts at 0 and every write uses ++i, so the project name goes to column 1.
            int i = 0;
            // Text goes in as-is, without the negative-to-blank filter.
            myOutRange.Cells[row, ++i] = myResults.lts4DprojectName;
            
            // The Marc1 block puts eight numbers in columns 2–9, the check cell in column 10 and
            // the class text in column 11. Parc1, Parc2 and Marc2 each repeat this ten-column
            // pattern.
            myOutRange.Cells[row, ++i] = positiveValToCell(myResults.Marc1_E_Med);

            myOutRange.Cells[row, ++i] = positiveValToCell(myResults.Marc1_E_Min);
            
            myOutRange.Cells[row, ++i] = positiveValToCell(myResults.Marc1_E_Max);

            myOutRange.Cells[row, ++i] = positiveValToCell(myResults.Marc1_E_U0);
            
            myOutRange.Cells[row, ++i] = positiveValToCell(myResults.Marc1_EscMin);
            myOutRange.Cells[row, ++i] = positiveValToCell(myResults.Marc1_EvMin);
            myOutRange.Cells[row, ++i] = positiveValToCell(myResults.Marc1_Ehs_Med);
            myOutRange.Cells[row, ++i] = positiveValToCell(myResults.Marc1_Ehs_U0);

            // The ++i inside the indexer moves to the next column, and the cell itself is passed
            // in so the helper can set both its value and its fill colour. The next line writes
            // the class text one column to the right.
            classCheckToCell(myOutRange.Cells[row, ++i], myResults.Marc1_checkClass, myResults.Marc1_checkClassStr);
            myOutRange.Cells[row, ++i] = classCheckStrToCell(myResults.Marc1_checkClass, myResults.Marc1_checkClassStr);
            myOutRange.Cells[row, ++i] = positiveValToCell(myResults.Parc1_E_Med);
            myOutRange.Cells[row, ++i] = positiveValToCell(myResults.Parc1_E_Min);
            myOutRange.Cells[row, ++i] = positiveValToCell(myResults.Parc1_E_Max);
            myOutRange.Cells[row, ++i] = positiveValToCell(myResults.Parc1_E_U0);
            myOutRange.Cells[row, ++i] = positiveValToCell(myResults.Parc1_EscMin);
            myOutRange.Cells[row, ++i] = positiveValToCell(myResults.Parc1_EvMin);
            myOutRange.Cells[row, ++i] = positiveValToCell(myResults.Parc1_Ehs_Med);
            myOutRange.Cells[row, ++i] = positiveValToCell(myResults.Parc1_Ehs_U0);
            
            classCheckToCell(myOutRange.Cells[row, ++i], myResults.Parc1_checkClass, myResults.Parc1_checkClassStr);
            myOutRange.Cells[row, ++i] = classCheckStrToCell(myResults.Parc1_checkClass, myResults.Parc1_checkClassStr);

           // Each Carr section adds seven L values after the eight E values, so it spans 17
           // columns: 15 numbers, a check cell and a text cell. Carr1 fills columns 22–38 and
           // Carr2 fills columns 39–55.
           myOutRange.Cells[row, ++i] = positiveValToCell(myResults.Carr1_E_Med);
            myOutRange.Cells[row, ++i] = positiveValToCell(myResults.Carr1_E_Min);
            myOutRange.Cells[row, ++i] = positiveValToCell(myResults.Carr1_E_Max);
            myOutRange.Cells[row, ++i] = positiveValToCell(myResults.Carr1_E_U0);
            myOutRange.Cells[row, ++i] = positiveValToCell(myResults.Carr1_EscMin);
            myOutRange.Cells[row, ++i] = positiveValToCell(myResults.Carr1_EvMin);
            myOutRange.Cells[row, ++i] = positiveValToCell(myResults.Carr1_Ehs_Med);
            myOutRange.Cells[row, ++i] = positiveValToCell(myResults.Carr1_Ehs_U0);
            myOutRange.Cells[row, ++i] = positiveValToCell(myResults.Carr1_L_Med);
            myOutRange.Cells[row, ++i] = positiveValToCell(myResults.Carr1_L_Min);
            myOutRange.Cells[row, ++i] = positiveValToCell(myResults.Carr1_L_Max);
            myOutRange.Cells[row, ++i] = positiveValToCell(myResults.Carr1_L_U0);
            myOutRange.Cells[row, ++i] = positiveValToCell(myResults.Carr1_L_UL);
            myOutRange.Cells[row, ++i] = positiveValToCell(myResults.Carr1_L_Ti);
            myOutRange.Cells[row, ++i] = positiveValToCell(myResults.Carr1_L_REI);

            classCheckToCell(myOutRange.Cells[row, ++i], myResults.Carr1_checkClass, myResults.Carr1_checkClassStr);
            myOutRange.Cells[row, ++i] = classCheckStrToCell(myResults.Carr1_checkClass, myResults.Carr1_checkClassStr);

            myOutRange.Cells[row, ++i] = positiveValToCell(myResults.Carr2_E_Med);
            myOutRange.Cells[row, ++i] = positiveValToCell(myResults.Carr2_E_Min);
            myOutRange.Cells[row, ++i] = positiveValToCell(myResults.Carr2_E_Max);
            myOutRange.Cells[row, ++i] = positiveValToCell(myResults.Carr2_E_U0);
            myOutRange.Cells[row, ++i] = positiveValToCell(myResults.Carr2_EscMin);
            myOutRange.Cells[row, ++i] = positiveValToCell(myResults.Carr2_EvMin);
            myOutRange.Cells[row, ++i] = positiveValToCell(myResults.Carr2_Ehs_Med);
            myOutRange.Cells[row, ++i] = positiveValToCell(myResults.Carr2_Ehs_U0);
            myOutRange.Cells[row, ++i] = positiveValToCell(myResults.Carr2_L_Med);
            myOutRange.Cells[row, ++i] = positiveValToCell(myResults.Carr2_L_Min);
            myOutRange.Cells[row, ++i] = positiveValToCell(myResults.Carr2_L_Max);
            myOutRange.Cells[row, ++i] = positiveValToCell(myResults.Carr2_L_U0);
            myOutRange.Cells[row, ++i] = positiveValToCell(myResults.Carr2_L_UL);
            myOutRange.Cells[row, ++i] = positiveValToCell(myResults.Carr2_L_Ti);
            myOutRange.Cells[row, ++i] = positiveValToCell(myResults.Carr2_L_REI);

            classCheckToCell(myOutRange.Cells[row, ++i], myResults.Carr2_checkClass, myResults.Carr2_checkClassStr);
            myOutRange.Cells[row, ++i] = classCheckStrToCell(myResults.Carr2_checkClass, myResults.Carr2_checkClassStr);
           
            myOutRange.Cells[row, ++i] = positiveValToCell(myResults.Parc2_E_Med);
            myOutRange.Cells[row, ++i] = positiveValToCell(myResults.Parc2_E_Min);
            myOutRange.Cells[row, ++i] = positiveValToCell(myResults.Parc2_E_Max);
            myOutRange.Cells[row, ++i] = positiveValToCell(myResults.Parc2_E_U0);
            myOutRange.Cells[row, ++i] = positiveValToCell(myResults.Parc2_EscMin);
            myOutRange.Cells[row, ++i] = positiveValToCell(myResults.Parc2_EvMin);
            myOutRange.Cells[row, ++i] = positiveValToCell(myResults.Parc2_Ehs_Med);
            myOutRange.Cells[row, ++i] = positiveValToCell(myResults.Parc2_Ehs_U0);

            classCheckToCell(myOutRange.Cells[row, ++i], myResults.Parc2_checkClass, myResults.Parc2_checkClassStr);
            myOutRange.Cells[row, ++i] = classCheckStrToCell(myResults.Parc2_checkClass, myResults.Parc2_checkClassStr);

            myOutRange.Cells[row, ++i] = positiveValToCell(myResults.Marc2_E_Med);
            myOutRange.Cells[row, ++i] = positiveValToCell(myResults.Marc2_E_Min);
            myOutRange.Cells[row, ++i] = positiveValToCell(myResults.Marc2_E_Max);
            myOutRange.Cells[row, ++i] = positiveValToCell(myResults.Marc2_E_U0);
            myOutRange.Cells[row, ++i] = positiveValToCell(myResults.Marc2_EscMin);
            myOutRange.Cells[row, ++i] = positiveValToCell(myResults.Marc2_EvMin);
            myOutRange.Cells[row, ++i] = positiveValToCell(myResults.Marc2_Ehs_Med);
            myOutRange.Cells[row, ++i] = positiveValToCell(myResults.Marc2_Ehs_U0);
            
            classCheckToCell(myOutRange.Cells[row, ++i], myResults.Marc2_checkClass, myResults.Marc2_checkClassStr);
            myOutRange.Cells[row, ++i] = classCheckStrToCell(myResults.Marc2_checkClass, myResults.Marc2_checkClassStr);

            // Only the value 1 selects the rd18 layout. Any other value, including 0, selects the
            // ipea/ipei layout. Either way, columns 76–82 are used.
            if (myResults.energiaCalcType == 1)
            {
                myOutRange.Cells[row, ++i] = positiveValToCell(myResults.rd18_EMed);
                myOutRange.Cells[row, ++i] = positiveValToCell(myResults.rd18_EUo);
                // E
                myOutRange.Cells[row, ++i] = positiveValToCell(myResults.rd18_EE);
                // Uses i without incrementing it, so the colour is applied to the cell just
                // written above. True gives light green and false gives red, even when the value
                // itself was blanked because it was negative.
                myOutRange.Cells[row, i].Interior.Color = myResults.rd18_EE_Check ? Excel.XlRgbColor.rgbLightGreen : Excel.XlRgbColor.rgbRed;
                // Pu
                myOutRange.Cells[row, ++i] = positiveValToCell(myResults.rd18_Pu);
                myOutRange.Cells[row, i].Interior.Color = myResults.rd18_Pu_Check ? Excel.XlRgbColor.rgbLightGreen : Excel.XlRgbColor.rgbRed;
                // RD13
                myOutRange.Cells[row, ++i] = positiveValToCell(-1);
                // RD18
                myOutRange.Cells[row, ++i] = myResults.rd18_Class;
                // efficienza
                myOutRange.Cells[row, ++i] = positiveValToCell(myResults.rd18_EffIndex);
            }
            else
            {
                myOutRange.Cells[row, ++i] = myResults.ipea_Area;
                myOutRange.Cells[row, ++i] = myResults.ipea_Star;
                myOutRange.Cells[row, ++i] = positiveValToCell(myResults.ipea_Valore);
                // Skips a column without writing to it, so whatever the cell held before stays
                // there. This skip makes the branch seven columns wide, the same as the rd18
                // branch, so later columns line up.
                ++i;
                myOutRange.Cells[row, ++i] = positiveValToCell(myResults.ipei_PotenzaAddiz);
                myOutRange.Cells[row, ++i] = myResults.ipei_Star;
                myOutRange.Cells[row, ++i] = positiveValToCell(myResults.ipei_Valore);
            }
            // Shared tail after both branches: columns 83–97, in the same positions for either
            // energy layout.
            myOutRange.Cells[row, ++i] = positiveValToCell(myResults.i_su_h);
            myOutRange.Cells[row, ++i] = positiveValToCell(myResults.Dp080);
            myOutRange.Cells[row, ++i] = positiveValToCell(myResults.qInst);
            myOutRange.Cells[row, ++i] = positiveValToCell(myResults.UF);
            myOutRange.Cells[row, ++i] = positiveValToCell(myResults.efficGlobale);
            myOutRange.Cells[row, ++i] = positiveValToCell(myResults.app_outputFlux);
            myOutRange.Cells[row, ++i] = positiveValToCell(myResults.app_flux);
            myOutRange.Cells[row, ++i] = positiveValToCell(myResults.app_pot);
            myOutRange.Cells[row, ++i] = positiveValToCell(myResults.app_current);
            // These two fields and app_prezzo below are written without positiveValToCell, so a
            // negative value shows up as it is.
            myOutRange.Cells[row, ++i] = myResults.app_intLumG;
            myOutRange.Cells[row, ++i] = myResults.app_indAbbD;
            myOutRange.Cells[row, ++i] = positiveValToCell(myResults.app_Dff);
            myOutRange.Cells[row, ++i] = positiveValToCell(myResults.app_UL);
            myOutRange.Cells[row, ++i] = positiveValToCell(myResults.app_UH);
            myOutRange.Cells[row, ++i] = myResults.app_prezzo;
        }


        /// <summary>
        /// Keeps zero and positive values as numbers and turns anything else into an empty string.
        /// The cast to object lets both branches share one type. For example, 3.5 becomes 3.5, 0
        /// becomes 0, and -1 becomes "". NaN also becomes "", because NaN &gt;= 0 is false.
        /// </summary>
        private object positiveValToCell(double calcValue)
        {
            return calcValue >= 0 ? calcValue : (object)"";
        }

        /// <summary>
        /// Same filter, but the kept value is turned into whole-number text using the current
        /// culture, for example 12.6 becomes "13". The cell then holds text, not a number.
        /// </summary>
        private object positiveValToCellWithoutDecimals(double calcValue)
        {
            return calcValue >= 0 ? calcValue.ToString("0") : "";
        }

        /// <summary>
        /// Sets both the value and the fill of one cell. The string decides whether the cell shows
        /// a result at all, and the flag decides which result it shows.
        /// </summary>
        private void classCheckToCell(Excel.Range cell, bool bCheckClass, string strCheckClass)
        {
            // An empty string blanks the cell and sets its fill to white, whatever the flag is.
            // Setting the fill explicitly also clears any colour the cell had before.
            if (strCheckClass.Length == 0)
            {
                cell.Value2 = "";
                cell.Interior.Color = Excel.XlRgbColor.rgbWhite;
            }
            else
            {
                // With a non-empty string, true gives a tick on light green and false gives a
                // cross on red, matching the colours used for the rd18 checks.
                if (bCheckClass)
                {
                    cell.Value2 = "✔";
                    cell.Interior.Color = Excel.XlRgbColor.rgbLightGreen;

                }
                else
                {
                    cell.Value2 = "✘";
                    cell.Interior.Color = Excel.XlRgbColor.rgbRed;
                }
            }

        }

        /// <summary>
        /// Returns the string unchanged and does not use the flag, so an empty string gives an
        /// empty cell beside the white check cell.
        /// </summary>
        private object classCheckStrToCell(bool bCheckClass, string strCheckClass)
        {
            return strCheckClass;
        }
    }
}
