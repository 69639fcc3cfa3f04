/*
 * Reports an open attempt's success and file kind, input by default.
 */
namespace RoadPlus.Models
{
    public class OpenFileResult
    {
        public bool Succeeded { get; set; }
        public bool IsAnInputFile { get; set; } = true;
    }
}
