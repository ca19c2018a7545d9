/*
 * Runs the program's entry point in-process against the artists fixture and copies of it, then
 * checks console output, LogFile.txt and saved images. xUnit builds a fresh instance per test. The
 * constructor therefore moves the process into an empty temporary directory and captures
 * Console.Out, and Dispose restores both before deleting that directory. The fixtures themselves
 * stay in the application base directory.
 */
using System;
using System.IO;
using System.Linq;
using Xunit;

namespace ParadoxTest.Tests
{
    // Runs Program.Main in a temporary current directory, where it writes LogFile.txt and the images.
    public class ProgramTests : IDisposable
    {
        private readonly string oldDirectory = Directory.GetCurrentDirectory();
        private readonly string tempDirectory = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
        private readonly TextWriter oldOut = Console.Out;
        private readonly StringWriter output = new StringWriter();

        public ProgramTests()
        {
            Directory.CreateDirectory(tempDirectory);
            Directory.SetCurrentDirectory(tempDirectory);
            Console.SetOut(output);
        }

        public void Dispose()
        {
            Console.SetOut(oldOut);
            Directory.SetCurrentDirectory(oldDirectory);
            Directory.Delete(tempDirectory, true);
        }

        private static void RunMain(params string[] args)
        {
            // Main is found through the assembly that holds Logger and invoked by reflection, with
            // args wrapped as its single parameter.
            typeof(Logger).Assembly.EntryPoint.Invoke(null, new object[] { args });
        }

        [Fact]
        public void NoArgumentPrintsUsageAndReadsNothing()
        {
            RunMain();

            Assert.Equal("Intended use e.g.: ParadoxText gdpprs.db", output.ToString().Trim());
            // With no argument, nothing at all, not even LogFile.txt, is created in the current
            // directory.
            Assert.Empty(Directory.GetFileSystemEntries(tempDirectory));
        }

        [Fact]
        public void ListsLogsAndSavesTheArtistsTable()
        {
            RunMain("artists.db");

            string console = output.ToString();
            // Seeing Record #3 but not #4 pins the count at three; each value line is indented
            // four spaces.
            Assert.Contains("Record #3", console);
            Assert.DoesNotContain("Record #4", console);
            foreach (string line in new[] { "Name = Rembrandt", "Qty = 3", "Price = 12.5", "Amount = 1234.56", "Name = Vermeer", "Qty = -2", "Total = -7", "Amount = -7.5", "Id = 1" })
                Assert.Contains("    " + line + Environment.NewLine, console);

            string log = File.ReadAllText("LogFile.txt");
            // Field numbers in the log are zero-based and two digits wide, so Photo is 08.
            Assert.Contains("fld# 08 | fldtype Graphic   | Photo", log);
            Assert.Contains("BlobType 3, Blob Content: Night Watch, oil on canvas.", log);
            Assert.Contains("BlobType 2, Blob Content: abcdefghijklmnopqrstuvwxyz", log);

            // Image names combine the record number and the field name; JPEG and PNG content is
            // checked by the standard start and end markers.
            AssertImage("Recnr_1_Photo_image.Jpeg", 3261, new byte[] { 0xFF, 0xD8, 0xFF, 0xE0 }, new byte[] { 0x59, 0xC7, 0xFF, 0xD9 });
            AssertImage("Recnr_1_Data_image.Png", 13125, new byte[] { 0x89, 0x50, 0x4E, 0x47 }, new byte[] { 0xAE, 0x42, 0x60, 0x82 });
        }

        [Fact]
        public void ReadsTheMbOfAMixedCaseNameAndRunsWithoutAnMb()
        {
            string baseDir = AppDomain.CurrentDomain.BaseDirectory;
            // Copies in the base directory give a mixed-case table with its .mb and a second table
            // without one.
            File.Copy(Path.Combine(baseDir, "artists.db"), Path.Combine(baseDir, "Painters.db"), true);
            File.Copy(Path.Combine(baseDir, "artists.mb"), Path.Combine(baseDir, "Painters.mb"), true);
            File.Copy(Path.Combine(baseDir, "artists.db"), Path.Combine(baseDir, "Sketches.db"), true);

            RunMain("Painters.db");
            Assert.Contains("Blob Content: Night Watch, oil on canvas.", File.ReadAllText("LogFile.txt"));
            // Removing this image lets the final assertion show that the second run saved none.
            File.Delete("Recnr_1_Photo_image.Jpeg");

            RunMain("Sketches.db"); // no Sketches.mb: the records are still listed, no image is saved
            Assert.Contains("unable to proces Blob type: -1", File.ReadAllText("LogFile.txt"));
            Assert.False(File.Exists("Recnr_1_Photo_image.Jpeg"));
        }

        // the image must hold the bytes of the fixture's big.jpg / big.png: its length, first and last bytes
        private static void AssertImage(string fileName, int length, byte[] head, byte[] tail)
        {
            byte[] image = File.ReadAllBytes(fileName);
            Assert.Equal(length, image.Length);
            Assert.Equal(head, image.Take(head.Length));
            Assert.Equal(tail, image.Skip(length - tail.Length));
        }
    }
}
