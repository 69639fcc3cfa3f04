/*
 * Plain record of an index, main area and description, both strings defaulting empty.
 */
using System;

namespace RoadPlus.Models
{
    internal class RoadClass
    {
        public int Index { get; set; }
        public string MainArea { get; set; } = string.Empty;
        public string Description { get; set; } = string.Empty;
    }
}
