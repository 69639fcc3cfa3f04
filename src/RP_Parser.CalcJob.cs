/*
 * Runs a road-lighting calculation for each data row of the first sheet of an already opened Excel
 * workbook and writes the results back into the same rows. RP_doJob reads the input and output
 * ranges, the path prefixes and the chosen standards, then for each row builds a roadDataInput and
 * checks it with RP_checkOpenedFile_Row. Valid rows go to OxyCalcLibrary.cRoad.runCalc, and
 * rejected rows get the reason in their log cell. m_myWorkbook and m_myExcelApp must be set before
 * the call. Progress and completion reach MainWindow through its Dispatcher, so the job can run on
 * a thread other than the window's.
 */
using System;
using System.IO;
using Microsoft.Office.Interop.Excel;
using Microsoft.Win32;
using OxyCalcLibrary;
using System.Linq;
using static RoadPlus.SuppFuncs;
using System.Threading;
using static RoadPlus.RP_Parser;

namespace RoadPlus
{
    public partial class RP_Parser
    {
#pragma warning disable 1591
        #region Compiler Time Const
        public class UserChoiceEnum
        {
            public enum EArea_IPEA
            {
                eAI_Strade_ME = 1,
                eAI_CicloPedonale_S = 2,
                eAI_VerdeParchi_S = 3,
                eAI_CentriStorici_CE = 4,
                eAI_Aree = 5,
            }

            /// <summary>
            /// The eD_2CAR members match by name the layouts that RP_checkOpenedFile_Row rejects
            /// when only one carriageway has a width, though that check compares against
            /// OxyCalcLibrary.EEquipmentsDisposition, not this enum.
            /// </summary>
            public enum EDisposizione
            {
                eD_1o2CAR_Una_Fila_Dx = 1,				//Laterale Dx
                eD_1o2CAR_Una_Fila_Sx = 2,				//Laterale Sx
                eD_1o2CAR_Due_File_Affacciate = 3,		//2 File affacciate
                eD_1o2CAR_Due_File_Quinconce = 4,		//2 File a quinconce
                eD_2CAR_Doppia_Fila_Centrale = 5,		//Doppia Fila Centrale
                eD_2CAR_Una_Fila_Dx_Per_Carreggiata = 6,	//Laterale Dx per Carreggiata
                eD_2CAR_Una_Fila_Sx_Per_Carreggiata = 7,	//Laterale Sx per Carreggiata
                eD_2CAR_Due_File_Affacciate_Per_Carreggiata = 8,	//2 File affacciate per Carreggiata
                eD_2CAR_Due_File_Quinconce_Per_Carreggiata = 9,		//2 File a quinconce per Carreggiata
            }

            public enum ESenso_Unico
            {
                eSU_SensoUnico = 1,
                eSU_DoppioSenso = 2,
            }                
        }
        #endregion
#pragma warning restore 1591

        #region Helper Methods
        /// <summary>Controllo della riga di input, se non valida ritorna il motivo e si ferma</summary>
        public bool RP_checkOpenedFile_Row(OxyCalcLibrary.roadDataInput dataRiga, out string cheErrore)
        {
            // The checks run in this order, and only the first failing one is reported, because
            // each returns at once with its reason in cheErrore.
            if (!File.Exists(dataRiga.appaPhotometricFileName))
            {
                cheErrore = "Photometric File not found";
                return false;
            }

            try
            {
                // CreateDirectory also succeeds when the folder already exists, so this builds the
                // project folder if needed; any exception, including one from an invalid path, is
                // reported as a missing folder.
                System.IO.Directory.CreateDirectory(Path.GetDirectoryName(dataRiga.lts4DprojectName));
            }
            catch
            {
                cheErrore = "Projects Folder not found";
                return false;
            }

            // The six widths are summed, so a negative value can cancel a positive one:
            // marciapiede1 = 2 with carreggiata1 = -2 gives 0 and is rejected as having no
            // calculation zone.
            if (dataRiga.marciapiede1 + dataRiga.parcheggio1 + dataRiga.carreggiata1 + dataRiga.marciapiede2 + dataRiga.parcheggio2 + dataRiga.carreggiata2 <= 0)
            {
                cheErrore = "No Calc Zone";
                return false;
            }

            if (string.IsNullOrEmpty(dataRiga.appaDisposizione))
            {
                cheErrore = "Invalid Luminaire Distribution";
                return false;
            }

            // Unless both carriageways have a width, two-carriageway layouts are refused; the
            // match is on the exact enum member name, so appaDisposizione must hold a string such
            // as "eD_2CAR_Doppia_Fila_Centrale".
            if (!((dataRiga.carreggiata1 > 0) && (dataRiga.carreggiata2 > 0)))
            {
                if (
                    (dataRiga.appaDisposizione == OxyCalcLibrary.EEquipmentsDisposition.eD_2CAR_Doppia_Fila_Centrale.ToString()) ||
                    (dataRiga.appaDisposizione == OxyCalcLibrary.EEquipmentsDisposition.eD_2CAR_Una_Fila_Dx_Per_Carreggiata.ToString()) ||
                    (dataRiga.appaDisposizione == OxyCalcLibrary.EEquipmentsDisposition.eD_2CAR_Una_Fila_Sx_Per_Carreggiata.ToString()) ||
                    (dataRiga.appaDisposizione == OxyCalcLibrary.EEquipmentsDisposition.eD_2CAR_Due_File_Affacciate_Per_Carreggiata.ToString()) ||
                    (dataRiga.appaDisposizione == OxyCalcLibrary.EEquipmentsDisposition.eD_2CAR_Due_File_Quinconce_Per_Carreggiata.ToString())
                )
                {
                    cheErrore = "Invalid Luminaire Distribution for only one Carriageway";
                    return false;
                }
            }

            // The lane count is only required for a carriageway that has a positive width.
            if ((dataRiga.carreggiata1 > 0) && (dataRiga.numCorsie1 == 0))
            {
                cheErrore = "0 Lanes in Carriageway 1";
                return false;
            }

            if ((dataRiga.carreggiata2 > 0) && (dataRiga.numCorsie2 == 0))
            {
                cheErrore = "0 Lanes in Carriageway 2";
                return false;
            }

            if (dataRiga.appaAltezza <= 0)
            {
                cheErrore = "Invalid Luminaire Height";
                return false;
            }

            if (dataRiga.appaInterdist <= 0)
            {
                cheErrore = "Invalid Luminaire Spacing Distance";
                return false;
            }

            // Set on success too, so the out parameter is always assigned.
            cheErrore = "";
            return true;
        }
        #endregion

        #region Private Method
        /// <summary>Esegue il job delle scritture</summary>
        public void RP_doJob(object objMainWin)
        {
            MainWindow mainWin = (MainWindow)objMainWin;

            // These early returns happen before the try block, so the finally block does not run:
            // Excel interactivity is not restored and OnCalcEnd is not sent.
            if (m_myWorkbook == null)
            {
                return;
            }

            if (!tryDisableExcel(m_myExcelApp))
            {
                return;
            }
            Microsoft.Office.Interop.Excel.Worksheet mySheet = (Microsoft.Office.Interop.Excel.Worksheet)m_myWorkbook.Sheets[1];
                // The last row is found from the column named in Globals.k_xls_Col_for_GetLastRow.
                int lastRow = SuppFuncs.GetLastRow(mySheet, Globals.k_xls_Col_for_GetLastRow);

            // Numero di righe massimo per Prova
            int numRows = lastRow - Globals.k_xls_firstRow + 1;
            // Without the RoadPlus module registration, at most three rows are processed: with 10
            // data rows, numRows becomes 3.
            if (!cRegistrazione.getModulo_RoadPlus() && numRows > 3) numRows = 3;

            try
            {
                // Lettura del range e X =='#;
                Range rangeDaLeggere = mySheet.Range[Globals.k_xls_IN_firstCol + Globals.k_xls_firstRow, Globals.k_xls_IN_lastCol + lastRow];
                // Both ranges start at k_xls_firstRow, so row i of either range is sheet row i +
                // k_xls_firstRow - 1, the same row used for the log cell.
                Range rangeDaScrivere = mySheet.Range[Globals.k_xls_OUT_firstCol + Globals.k_xls_firstRow, Globals.k_xls_OUT_lastCol + lastRow];

                // Lettura del path del progetto da aprire
                string PathProjectFile = getCellString(mySheet, Globals.k_xls_pathProjects);
                // The prefixes are joined to the row's file names by plain string concatenation,
                // so each needs its own trailing separator.
                string PathPhotometricFile = getCellString(mySheet, Globals.k_xls_pathPhotoms);
            string normaCalcolo = getCellString(m_myWorkbook.Sheets[Globals.k_configSheet], Globals.k_config_normaCol);
                if ((normaCalcolo != "EN13201:2003") && (normaCalcolo != "EN13201:2015")) normaCalcolo = "EN13201:2015";
                string normaEC = getCellString(m_myWorkbook.Sheets[Globals.k_configSheet], Globals.k_config_normaECCol);
                if ((normaEC != "RD18/2022") && (normaEC != "IPEI")) normaEC = "IPEI";


                // Per ciascuna riga
                for (int i = 1; i <= numRows; ++i)
                {
                    // The percentage is sent before the row is processed: with 4 rows the bar
                    // shows 25, 50, 75 and 100.
                    double pbValue = i *(100.0 / numRows);
                    mainWin.Dispatcher.BeginInvoke((Action)(() => mainWin.SetProgress(pbValue)));
                    roadDataInput dataRiga = getDataInput_rowExcel(i, rangeDaLeggere.Columns.Count, ref rangeDaLeggere);
                    dataRiga.lts4DprojectName = PathProjectFile + dataRiga.lts4DprojectName;
                    dataRiga.appaPhotometricFileName = PathPhotometricFile + dataRiga.appaPhotometricFileName;

                    // Se il calcolo è selezionato lo faccio
                    string cSelRow = getCellString(mySheet, string.Format("{0}{1}", Globals.k_xls_IN_SelezioneStampa, i + Globals.k_xls_firstRow - 1)).ToUpper();
                    // Only an "X" in the selection column selects a row; ToUpper makes a lowercase
                    // "x" count too.
                    dataRiga.selezioneStampa = (cSelRow == "X");
                        // In OUTPUT mode an unselected row is skipped without touching its log
                        // cell; in any other mode every row is calculated.
                        dataRiga.outputWorkbook = (getCellString(mySheet, Globals.k_xls_InOutText).ToUpper() == "OUTPUT");
                    if (dataRiga.outputWorkbook && !dataRiga.selezioneStampa) continue;

                    // Parametri esterni
                    dataRiga.norma = normaCalcolo;
                    dataRiga.normaEC = normaEC;
                    dataRiga.bSavePrj = true;
                    // A PDF is saved when the global flag is on, or when the row is selected in
                    // OUTPUT mode.
                    dataRiga.bSavePdf = m_savePdf || (dataRiga.selezioneStampa && dataRiga.outputWorkbook);

                    // row on Excel
                    int rowRis = i + Globals.k_xls_firstRow - 1;

                    // Check Openness
                    string cheErrore;
                    // A rejected row keeps only the reason in its log cell, and the loop moves on
                    // to the next row.
                    if (!RP_checkOpenedFile_Row(dataRiga, out cheErrore))
                    {
                        mySheet.Cells[rowRis, Globals.k_xls_OUT_Log].Value = cheErrore;
                        continue;
                    }
                    else
                    {
                        // Esegue il calcolo
                        OxyCalcLibrary.roadDataOutput outputCalcolo = OxyCalcLibrary.cRoad.runCalc(dataRiga);
                        // "..." is written only after runCalc has returned.
                        mySheet.Cells[rowRis, Globals.k_xls_OUT_Log].Value = "...";
                            // Scrive il risultato in uscita su Excel
                        setDataOutput_rowExcel(outputCalcolo, i, rangeDaScrivere.Columns.Count, ref rangeDaScrivere);
                        // When energiaCalcType is 0, the input Area IPEA cell is copied to the
                        // output column for that row.
                        if (outputCalcolo.energiaCalcType == 0)
                            mySheet.Cells[rowRis, Globals.k_xls_OUT_AreaIPEA].Value = mySheet.Cells[rowRis, Globals.k_xls_IN_AreaIPEA].Value;
                        // Evidenzia visivamente la riga di scrittura
                        mySheet.Range[Globals.k_xls_OUT_runTimeShowCol1 + rowRis].Show();
                    }
                }
            }
            catch (System.Threading.ThreadInterruptedException)
            {
                Console.WriteLine("Thread '{0}' awoken.", Thread.CurrentThread.Name);
            }
            catch (System.Threading.ThreadAbortException)
            {
                Console.WriteLine("Thread '{0}' aborted.", Thread.CurrentThread.Name);
            }
            catch (Exception ex)
            {
                // Any other exception ends the loop, so the rows that follow stay uncalculated.
                Console.WriteLine("Thread '{0}' generic exception.", Thread.CurrentThread.Name);
                // The remaining rows are not calculated, so the window is told that the run failed.
                mainWin.Dispatcher.BeginInvoke((Action)(() => System.Windows.MessageBox.Show(mainWin,
                    "Calculation stopped by an error:\n" + ex.Message, "Warning",
                    System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Warning)));
            }
            finally
            {
                // Rilascio delle risorse
                SuppFuncs.releaseObject(mySheet);
                // Whether the loop ends normally or by an exception, Excel is made interactive
                // again and the window is told the run ended.
                m_myExcelApp.Interactive = true;
                mainWin.Dispatcher.BeginInvoke((Action)(() => mainWin.OnCalcEnd()));
            }
        }
        #endregion

    }
}
