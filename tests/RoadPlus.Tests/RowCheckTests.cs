/*
 * Runs RP_checkOpenedFile_Row on copies of one valid road row, changing a single field in each
 * case so that each refusal can be matched to the reason text it returns. Files live in a
 * temporary folder for each test: the photometric file exists but is empty, and the projects
 * folder does not exist until the check runs.
 */
using System;
using System.IO;
using OxyCalcLibrary;
using Xunit;

namespace RoadPlus.Tests
{
    /// <summary>RP_checkOpenedFile_Row: the rule that decides which rows Do Calc calculates.</summary>
    public class RowCheckTests : IDisposable
    {
        private readonly string folder = Path.Combine(Path.GetTempPath(), "RoadPlus.Tests." + Path.GetRandomFileName());
        private readonly string photometricFile;
        private readonly RP_Parser parser = new RP_Parser();

        public RowCheckTests()
        {
            Directory.CreateDirectory(folder);
            photometricFile = Path.Combine(folder, "lamp.ldt");
            // An empty file is enough for the valid row to pass.
            File.WriteAllText(photometricFile, "");
        }

        public void Dispose() => Directory.Delete(folder, true);

        /// <summary>A one-carriageway road with one row of luminaires, as RP_doJob joins its paths.</summary>
        private roadDataInput ValidRow() => new roadDataInput
        {
            appaPhotometricFileName = photometricFile,
            lts4DprojectName = Path.Combine(folder, "projects", "A-Via Roma-1"),
            marciapiede1 = 1.5,
            carreggiata1 = 7,
            numCorsie1 = 2,
            appaDisposizione = "eD_1o2CAR_Una_Fila_Dx",
            appaAltezza = 8,
            appaInterdist = 30,
        };

        [Fact]
        public void ValidRowIsCalculatedAndGetsItsProjectsFolder()
        {
            // On success the reason is an empty string, not null, and the parent folder of
            // lts4DprojectName has been created.
            Assert.True(parser.RP_checkOpenedFile_Row(ValidRow(), out string reason));
            Assert.Equal("", reason);
            Assert.True(Directory.Exists(Path.Combine(folder, "projects")));
        }

        [Fact]
        public void EachBrokenRuleStopsTheRowWithItsReason()
        {
            // Each case breaks one rule of a valid row. A project path under a file cannot get its
            // folder. Setting marciapiede1 and carreggiata1 to 0 leaves no zone to calculate. A
            // two-carriageway layout is refused while carreggiata2 is 0. A width for carriageway 2
            // with numCorsie2 still 0 is refused.
            var cases = new (Action<roadDataInput> breakRule, string reason)[]
            {
                (r => r.appaPhotometricFileName = Path.Combine(folder, "missing.ldt"), "Photometric File not found"),
                (r => r.lts4DprojectName = Path.Combine(photometricFile, "A-Via Roma-1"), "Projects Folder not found"),
                (r => { r.marciapiede1 = 0; r.carreggiata1 = 0; }, "No Calc Zone"),
                (r => r.appaDisposizione = "", "Invalid Luminaire Distribution"),
                (r => r.appaDisposizione = "eD_2CAR_Una_Fila_Dx_Per_Carreggiata", "Invalid Luminaire Distribution for only one Carriageway"),
                (r => r.numCorsie1 = 0, "0 Lanes in Carriageway 1"),
                (r => r.carreggiata2 = 7, "0 Lanes in Carriageway 2"),
                (r => r.appaAltezza = 0, "Invalid Luminaire Height"),
                (r => r.appaInterdist = 0, "Invalid Luminaire Spacing Distance"),
            };

            foreach (var (breakRule, expected) in cases)
            {
                roadDataInput row = ValidRow();
                breakRule(row);
                // The expected reason doubles as the failure message, so a failing case names
                // itself.
                Assert.False(parser.RP_checkOpenedFile_Row(row, out string reason), expected);
                Assert.Equal(expected, reason);
            }
        }
    }
}
