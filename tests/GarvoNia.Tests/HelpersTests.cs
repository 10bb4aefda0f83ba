/*
 * Checks two formatting helpers against fixed values, and checks that RunLogWriter creates exactly
 * one file matching Run_*.rl1 in a fresh temp folder, which is deleted afterwards.
 */
using System.IO;
using GarvoNia.Common.Util;
using Xunit;

namespace GarvoNia.Tests
{
    public class HelpersTests
    {
        [Fact]
        public void FormatsSignificantFiguresAndPrecisionOfCoarseResolutions()
        {
            bool err2;
            Assert.Equal("10", Helpers.FormatSigFigs(10.0, 4, 4, true, false, out err2));
            Assert.Equal("0.5", Helpers.FormatSigFigs(0.5, 4, 4, true, false, out err2));
            // A resolution of 0.05 needs two decimals, while 2.0 needs none.
            Assert.Equal(2, Helpers.CalculatePrecision(0.05, 3));
            Assert.Equal(0, Helpers.CalculatePrecision(2.0, 3));
        }

        [Fact]
        public void RunLogIsWrittenInTheGivenFolder()
        {
            string folder = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
            Directory.CreateDirectory(folder);
            try
            {
                // Constructing and closing the writer, with nothing written, is enough to create
                // the file.
                new RunLogWriter(folder).Close();
                Assert.Single(Directory.GetFiles(folder, "Run_*.rl1"));
            }
            finally
            {
                Directory.Delete(folder, true);
            }
        }
    }
}
