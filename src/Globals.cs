/*
 * Holds the fixed layout of the workbook as Excel cell addresses and column letters: single cells
 * for paths and settings, the input and output column bands of the data rows, and locations on the
 * configuration sheet.
 */
using System.Collections.Generic;

namespace RoadPlus
{
    internal static class Globals
    {
        // Define Column(s) of file path
        public const string k_xls_pathProjects = "Q3";
        public const string k_xls_pathPhotoms = "Q4";
        // Cell containing info about how to manage input
        public const string k_xls_InOutText = "E2";
        public const string INPUT_STRING = "INPUT";

        // Define Input and Output columns for Binding/Filtering
        public const int k_xls_firstRow = 14;
        public const string k_xls_IN_firstCol = "A";
        public const string k_xls_IN_lastCol = "AI";
        /// <summary>
        /// 35 is the column count from A to AI, since AI is 1*26+9 = 35 as GetColFromLetters
        /// computes it, so this must change together with the two letters.
        /// </summary>
        public const int k_xls_IN_numCol = 35;
        public const string k_xls_Col_for_GetLastRow = "X";
        /// <summary>
        /// This is the same column as the last input column, AI.
        /// </summary>
        public const string k_xls_DesiredProjectName = "AI";

        public const string k_xls_Sezione = "A";
        public const string k_xls_Via = "C";
        public const string k_xls_Tratto = "D";
        /// <summary>
        /// F and AE also have their own constants below.
        /// </summary>
        public static readonly List<string> k_macroCols = new List<string>() { "F", "X", "Y", "Z", "AA", "AB", "AC", "AE" };
        public const string k_macroFotCol = "AE";
        public const string k_macroDeclassamentoClasseCol = "F";
        public const string k_macroClasseCol = "E";

        /// <summary>
        /// These four are static fields rather than const, so they can be reassigned at run time.
        /// </summary>
        public static string k_xls_Macro_FldSep = "Q2";
        public static string k_xls_MacroFor_From = "T2";
        public static string k_xls_MacroFor_To = "T3";
        public static string k_xls_MacroFor_Step = "T4";

        public const string k_xls_IN_AreaIPEA = "AG";
        public const string k_xls_OUT_Log = "AK";

        public const string k_xls_OUT_AreaIPEA = "DI";
        public const string k_xls_IN_SelezioneStampa = "EE";

        public const string k_xls_OUT_firstCol = "AL";
        public const string k_xls_OUT_lastCol = "ED";
        /// <summary>
        /// AL is 1*26+12 = 38 and ED is 5*26+4 = 134, so the band spans 134 - 38 + 1 = 97 columns.
        /// </summary>
        public const int k_xls_OUT_numCol = 97;
        public const string k_xls_OUT_runTimeShowCol1 = "BG";
        /// <summary>
        /// This is the same column as k_xls_OUT_AreaIPEA.
        /// </summary>
        public const string k_xls_OUT_runTimeShowCol2 = "DI";

        // Configuration parameters
        public const string k_configSheet = "Cfg";
        /// <summary>
        /// H2 and H3 are single cells on the Cfg sheet, while the class list entry is a whole
        /// column letter.
        /// </summary>
        public const string k_config_normaCol = "H2";
        public const string k_config_normaECCol = "H3";
        public const string k_config_classListCol = "I";
    }
}
