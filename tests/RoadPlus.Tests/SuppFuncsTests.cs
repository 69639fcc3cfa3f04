/*
 * Checks that SuppFuncs.GetValidPathName returns ordinary paths unchanged, trailing separator
 * included, and returns an empty string or a bare root as it is.
 */
using System.IO;
using Xunit;

namespace RoadPlus.Tests
{
    public class SuppFuncsTests
    {
        [Fact]
        public void ValidPathNameKeepsFolderNameAndTrailingSeparator()
        {
            // Built with Path.Combine and DirectorySeparatorChar so the expected text uses the
            // platform's own separator.
            string folder = Path.Combine("projects", "Via Roma");

            Assert.Equal(Path.Combine(folder, "A-Via Roma-1"), SuppFuncs.GetValidPathName(Path.Combine(folder, "A-Via Roma-1")));
            Assert.Equal(folder + Path.DirectorySeparatorChar, SuppFuncs.GetValidPathName(folder + Path.DirectorySeparatorChar));
            // A blank project-name cell, or one holding only a root, loads as it is.
            Assert.Equal("", SuppFuncs.GetValidPathName(""));
            string root = Path.DirectorySeparatorChar.ToString();
            Assert.Equal(root, SuppFuncs.GetValidPathName(root));
        }
    }
}
