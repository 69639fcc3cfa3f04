// Stand-in for OxyCalcLibrary, the maker's road-lighting calculation engine and its licence
// checks, which cannot be had here. It holds only what RoadPlus calls. runCalc carries over what
// needs no photometric calculation and leaves every other result at -1 (not calculated), every
// text empty and every check false; it writes no project file and no PDF. The licence checks
// always refuse.
namespace OxyCalcLibrary
{
    public enum EEquipmentsDisposition
    {
        eD_2CAR_Doppia_Fila_Centrale = 5,
        eD_2CAR_Una_Fila_Dx_Per_Carreggiata = 6,
        eD_2CAR_Una_Fila_Sx_Per_Carreggiata = 7,
        eD_2CAR_Due_File_Affacciate_Per_Carreggiata = 8,
        eD_2CAR_Due_File_Quinconce_Per_Carreggiata = 9,
    }

    public class roadDataInput
    {
        public string sezione, tipo, via, tratto, classe, tabR, classeMarciapiedi;
        public int declassamento;
        public double tolleranza, q0, tolleranzaMarciapiedi, coeffRiflMarciapiedi;
        public double marciapiede1, parcheggio1, carreggiata1, spartitraffico;
        public int numCorsie1;
        public double carreggiata2, parcheggio2, marciapiede2;
        public int numCorsie2;
        public bool oneWay;
        public double larghezzaStrada, appaAltezza, appaInterdist, appaRotX, appaDistBordo, appaFattManut, appaFattEsercizio;
        public string appaDisposizione, appaPhotometricFileName, appaCodiceProdotto, ipea_Area;
        public double ipei_PotenzaAddiz;
        public string lts4DprojectName;
        public bool selezioneStampa, outputWorkbook, bSavePrj, bSavePdf;
        public string norma, normaEC;
    }

    public class roadDataOutput
    {
        public string lts4DprojectName = "";

        public double Marc1_E_Med = -1, Marc1_E_Min = -1, Marc1_E_Max = -1, Marc1_E_U0 = -1, Marc1_EscMin = -1, Marc1_EvMin = -1, Marc1_Ehs_Med = -1, Marc1_Ehs_U0 = -1;
        public bool Marc1_checkClass;
        public string Marc1_checkClassStr = "";

        public double Parc1_E_Med = -1, Parc1_E_Min = -1, Parc1_E_Max = -1, Parc1_E_U0 = -1, Parc1_EscMin = -1, Parc1_EvMin = -1, Parc1_Ehs_Med = -1, Parc1_Ehs_U0 = -1;
        public bool Parc1_checkClass;
        public string Parc1_checkClassStr = "";

        public double Carr1_E_Med = -1, Carr1_E_Min = -1, Carr1_E_Max = -1, Carr1_E_U0 = -1, Carr1_EscMin = -1, Carr1_EvMin = -1, Carr1_Ehs_Med = -1, Carr1_Ehs_U0 = -1;
        public double Carr1_L_Med = -1, Carr1_L_Min = -1, Carr1_L_Max = -1, Carr1_L_U0 = -1, Carr1_L_UL = -1, Carr1_L_Ti = -1, Carr1_L_REI = -1;
        public bool Carr1_checkClass;
        public string Carr1_checkClassStr = "";

        public double Carr2_E_Med = -1, Carr2_E_Min = -1, Carr2_E_Max = -1, Carr2_E_U0 = -1, Carr2_EscMin = -1, Carr2_EvMin = -1, Carr2_Ehs_Med = -1, Carr2_Ehs_U0 = -1;
        public double Carr2_L_Med = -1, Carr2_L_Min = -1, Carr2_L_Max = -1, Carr2_L_U0 = -1, Carr2_L_UL = -1, Carr2_L_Ti = -1, Carr2_L_REI = -1;
        public bool Carr2_checkClass;
        public string Carr2_checkClassStr = "";

        public double Parc2_E_Med = -1, Parc2_E_Min = -1, Parc2_E_Max = -1, Parc2_E_U0 = -1, Parc2_EscMin = -1, Parc2_EvMin = -1, Parc2_Ehs_Med = -1, Parc2_Ehs_U0 = -1;
        public bool Parc2_checkClass;
        public string Parc2_checkClassStr = "";

        public double Marc2_E_Med = -1, Marc2_E_Min = -1, Marc2_E_Max = -1, Marc2_E_U0 = -1, Marc2_EscMin = -1, Marc2_EvMin = -1, Marc2_Ehs_Med = -1, Marc2_Ehs_U0 = -1;
        public bool Marc2_checkClass;
        public string Marc2_checkClassStr = "";

        /// <summary>1 for the RD18/2022 energy scheme, 0 for IPEA/IPEI.</summary>
        public int energiaCalcType;
        public double rd18_EMed = -1, rd18_EUo = -1, rd18_EE = -1, rd18_Pu = -1, rd18_EffIndex = -1;
        public bool rd18_EE_Check, rd18_Pu_Check;
        public string rd18_Class = "";

        public string ipea_Area = "", ipea_Star = "", ipei_Star = "";
        public double ipea_Valore = -1, ipei_PotenzaAddiz = -1, ipei_Valore = -1;

        public double i_su_h = -1, Dp080 = -1, qInst = -1, UF = -1, efficGlobale = -1;
        public double app_outputFlux = -1, app_flux = -1, app_pot = -1, app_current = -1, app_Dff = -1, app_UL = -1, app_UH = -1;
        public string app_intLumG = "", app_indAbbD = "", app_prezzo = "";
    }

    public static class cRoad
    {
        public static roadDataOutput runCalc(roadDataInput input)
        {
            return new roadDataOutput
            {
                lts4DprojectName = input.lts4DprojectName ?? "",
                ipea_Area = input.ipea_Area ?? "",
                ipei_PotenzaAddiz = input.ipei_PotenzaAddiz,
                energiaCalcType = input.normaEC == "RD18/2022" ? 1 : 0,
                i_su_h = input.appaInterdist / input.appaAltezza,
            };
        }
    }

    public static class cRegistrazione
    {
        /// <summary>Always false: this stand-in has no licence to grant.</summary>
        public static bool canRun() => false;

        /// <summary>Always false: this stand-in has no licence to grant.</summary>
        public static bool getModulo_RoadPlus() => false;
    }
}
