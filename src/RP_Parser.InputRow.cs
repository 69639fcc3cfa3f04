/*
 * Builds one roadDataInput record from one spreadsheet row. Each of 35 fixed-position columns goes
 * through a typed helper that receives a fallback value (empty string or zero). A few text fields
 * are then normalized, and the direction column is turned into a boolean. Fields are matched to
 * columns by position alone, so inserting or reordering a sheet column shifts every later field.
 */
using System;
using Excel = Microsoft.Office.Interop.Excel;
using OxyCalcLibrary;
using System.Windows.Controls;
using System.Windows;

namespace RoadPlus
{
    public partial class RP_Parser
    {


        /// <summary>
        /// Range.Cells is indexed from 1 and relative to the range's top-left cell, so row 1 and
        /// column 1 mean the first cell of myInRange, not of the worksheet.
        /// </summary>
        private roadDataInput getDataInput_rowExcel(int row, int numCol, ref Excel.Range myInRange)
        {
            roadDataInput Out = new roadDataInput();

            // The second argument of each helper is the default that the field takes when the cell
            // cannot supply a value.
            Out.sezione = myGetVal_string(myInRange.Cells[row, 1].Value, "");
            Out.tipo = myGetVal_string(myInRange.Cells[row, 2].Value, "");
            Out.via = myGetVal_string(myInRange.Cells[row, 3].Value, "");
            Out.tratto = myGetVal_string(myInRange.Cells[row, 4].Value, "");
            Out.classe = myGetVal_string(myInRange.Cells[row, 5].Value, "");
            Out.declassamento = myGetVal_int(myInRange.Cells[row, 6].Value, 0);
            Out.tolleranza = myGetVal_double(myInRange.Cells[row, 7].Value, 0);
            Out.tabR = myGetVal_string(myInRange.Cells[row, 8].Value, "");
            Out.q0 = myGetVal_double(myInRange.Cells[row, 9].Value, 0);
            Out.classeMarciapiedi = myGetVal_string(myInRange.Cells[row, 10].Value, "");
            Out.tolleranzaMarciapiedi = myGetVal_double(myInRange.Cells[row, 11].Value, 0);
            Out.coeffRiflMarciapiedi = myGetVal_double(myInRange.Cells[row, 12].Value, 0);

            //Strade a Unica carreggiata
            string senso = myGetVal_string(myInRange.Cells[row, 13].Value, "");
            // Columns 14 to 18 hold the side-1 widths and lane count. Column 13, the direction, is
            // kept in a local variable because it only sets oneWay below.
            Out.marciapiede1 = myGetVal_double(myInRange.Cells[row, 14].Value, 0);
            Out.parcheggio1 = myGetVal_double(myInRange.Cells[row, 15].Value, 0);
            Out.carreggiata1 = myGetVal_double(myInRange.Cells[row, 16].Value, 0);
            Out.numCorsie1 = myGetVal_int(myInRange.Cells[row, 17].Value, 0);
            Out.spartitraffico = myGetVal_double(myInRange.Cells[row, 18].Value, 0);
            //--

            //Strade a doppia carreggiata
            Out.carreggiata2 = myGetVal_double(myInRange.Cells[row, 19].Value, 0);
            // Columns 19 to 22 list side 2 in the reverse order of side 1: carriageway first and
            // sidewalk last.
            Out.numCorsie2 = myGetVal_int(myInRange.Cells[row, 20].Value, 0);
            Out.parcheggio2 = myGetVal_double(myInRange.Cells[row, 21].Value, 0);
            Out.marciapiede2 = myGetVal_double(myInRange.Cells[row, 22].Value, 0);
            //--

            Out.larghezzaStrada = myGetVal_double(myInRange.Cells[row, 23].Value, 0);

            // Columns 24 to 34 are read as they stand. Only column 30 is reformatted further down.
            Out.appaAltezza = myGetVal_double(myInRange.Cells[row, 24].Value, 0);
            Out.appaInterdist = myGetVal_double(myInRange.Cells[row, 25].Value, 0);
            Out.appaRotX = myGetVal_double(myInRange.Cells[row, 26].Value, 0);
            Out.appaDistBordo = myGetVal_double(myInRange.Cells[row, 27].Value, 0);
            Out.appaFattManut = myGetVal_double(myInRange.Cells[row, 28].Value, 0);
            Out.appaFattEsercizio = myGetVal_double(myInRange.Cells[row, 29].Value, 0);
            Out.appaDisposizione = myGetVal_string(myInRange.Cells[row, 30].Value, "");
            Out.appaPhotometricFileName = myGetVal_string(myInRange.Cells[row, 31].Value, "");
            Out.appaCodiceProdotto = myGetVal_string(myInRange.Cells[row, 32].Value, "");
            Out.ipea_Area = myGetVal_string(myInRange.Cells[row, 33].Value, "");
            Out.ipei_PotenzaAddiz = myGetVal_double(myInRange.Cells[row, 34].Value, 0);

            Out.lts4DprojectName = myGetVal_string(myInRange.Cells[row, 35].Value, "");


            //Adjust string input format
            Out.lts4DprojectName = SuppFuncs.GetValidPathName(Out.lts4DprojectName);
            // toDevString converts the sheet text into the string form used for the given enum
            // type, so later code compares against these forms.
            Out.ipea_Area = toDevString(typeof(UserChoiceEnum.EArea_IPEA), Out.ipea_Area);
            Out.appaDisposizione = toDevString(typeof(UserChoiceEnum.EDisposizione), Out.appaDisposizione);
            senso = toDevString(typeof(UserChoiceEnum.ESenso_Unico), senso);
            // The match is exact. Any other converted value, including one from an empty cell,
            // sets oneWay to false.
            if (senso == "eSU_SensoUnico")
                Out.oneWay = true;
            else
                Out.oneWay = false;

            return Out;
        }

    }
}
