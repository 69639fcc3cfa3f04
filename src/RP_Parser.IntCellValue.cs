/*
 * Converts a dynamic value to int by casting, then by parsing text, else returns the default.
 */
namespace RoadPlus
{
    public partial class RP_Parser
    {
        static int myGetVal_int(dynamic value, int defValue)
        {
            try { return (int)value; }
            catch
            {
                // Runs only when the cast throws; a failed parse falls through to defValue.
                if (int.TryParse(myGetVal_string(value, defValue.ToString()), out int result)) return result;
            }
            return defValue;
        }

    }

}
