/*
 * Exercises SyraLio's saving and loading of setup files in a temporary folder. NewSetup builds a
 * SyraLio whose pack delegate writes the header's id, its start and end addresses, one data byte
 * taken from the mutable value field, and a CRC-16 over all but the last four bytes. Its parse
 * delegate copies the loaded bytes into parsed. Tests change value between saves and clear parsed
 * before loads, so these fields show what was written and whether any parse happened. File dialogs
 * and message boxes are answered through Gui helpers before the call that opens them, and refused
 * loads are told apart by the message texts they collect.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Jalbevel_Crc;
using SyraLio;
using Xunit;

namespace MafFusion.Tests
{
    public class SetupFileTests
    {
        /// <summary>
        /// A file image is End - Start = 0x8000 bytes (32768), which is the length asserted after
        /// the first save.
        /// </summary>
        const uint Start = 0x08010000, End = 0x08018000;
        /// <summary>
        /// xUnit creates a new instance for each test, so each test gets its own folder.
        /// </summary>
        readonly string folder = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString());
        /// <summary>
        /// The pack delegate reads value when it runs, so changing it between saves changes the
        /// byte written at the data offset.
        /// </summary>
        byte value = 7;
        byte[] parsed;

        /// <summary>A SyraLio whose pack delegate writes the header's id and addresses, one data
        /// byte and the CRC, as the host program does.</summary>
        SyraLio.SyraLio NewSetup(string id = "MAF-III", uint start = Start, uint end = End)
        {
            JalbevelSetupHeader header = new JalbevelSetupHeader(id, start, end);
            return new SyraLio.SyraLio(header, folder, "set", arr =>
            {
                Array.Copy(header.StringId, 0, arr, header.OffsetStringId, 20);
                BitConverter.GetBytes(header.MemoryStartAddress).CopyTo(arr, header.OffsetMemoryStartAddress);
                BitConverter.GetBytes(header.MemoryEndAddress).CopyTo(arr, header.OffsetMemoryEndAddress);
                arr[header.OffsetDataStart] = value;
                // The checksum covers every byte before the last four and is stored starting at
                // that same offset, so the file's tail holds its own CRC.
                BitConverter.GetBytes(new JalbevelCrc().FastCrc16(0xFFFF, arr, arr.Length - 4)).CopyTo(arr, arr.Length - 4);
            }, (arr, update) => parsed = (byte[])arr.Clone());
        }

        string SaveAs(SyraLio.SyraLio setup, string name)
        {
            string path = Path.Combine(folder, name);
            Gui.AnswerFileDialog(path);
            setup.SaveUserSetupFileAs();
            return path;
        }

        [Fact]
        public void SaveTwiceThenOpenPrevious()
        {
            SyraLio.SyraLio setup = NewSetup();
            string path = Path.Combine(folder, "a.set");
            // The first Save asks for a file name.
            Gui.AnswerFileDialog(path);
            setup.SaveUserSetupToFile();
            Assert.Equal("a.set", setup.Filename);
            Assert.Equal(End - Start, (uint)new FileInfo(path).Length);

            // The next overwrites the same file without asking, and says so in an information box.
            value = 9;
            setup.SaveUserSetupToFile();
            Assert.Contains(System.Windows.Forms.Application.OpenForms.Cast<System.Windows.Forms.Form>(),
                f => f is Jalbevel_InformationBox.JalbevelInformationBox);

            SyraLio.SyraLio opened = NewSetup();
            Assert.True(opened.LoadPreviousSetupFromFile(path));
            // The test expects the data byte at offset 28, and it reads 9 only if the second save
            // overwrote the file.
            Assert.Equal(9, opened.ByteArray[28]);
            Assert.Equal(File.ReadAllBytes(path), parsed);
            Directory.Delete(folder, true);
        }

        [Fact]
        public void OpenAsksToSaveChangesThenLoadsTheChosenFile()
        {
            string path = SaveAs(NewSetup(), "b.set");
            SyraLio.SyraLio setup = NewSetup();
            List<string> asked = new List<string>();
            // A new setup's packed image differs from its empty baseline: it asks first.
            Gui.AnswerMessageBox("No", asked);
            Gui.AnswerFileDialog(path);
            Assert.True(setup.LoadSetupFromFile());
            Assert.Equal(new[] { "Settings have changed." }, asked);
            Assert.Equal(7, parsed[28]);

            // Unchanged since the load: no question, and CheckForUserDataSave stays quiet too.
            setup.CheckForUserDataSave();
            // Only the first question is in the list, so neither the check nor the load asked
            // again.
            Assert.Single(asked);

            // An empty file is refused by its checksum: nothing is parsed and the name stays.
            string empty = Path.Combine(folder, "empty.set");
            File.WriteAllBytes(empty, new byte[0]);
            parsed = null;
            Gui.AnswerMessageBox("OK", asked);
            Gui.AnswerFileDialog(empty);
            Assert.False(setup.LoadSetupFromFile());
            Assert.Equal("Checksum Error.", asked.Last());
            Assert.Null(parsed);
            Assert.Equal("b.set", setup.Filename);
            Directory.Delete(folder, true);
        }

        [Fact]
        public void AFileWithAWrongCrcIdOrAddressesIsRefused()
        {
            string good = SaveAs(NewSetup(), "c.set");
            byte[] bytes = File.ReadAllBytes(good);
            // Flipping one bit at offset 100 leaves the id and addresses intact, so only the
            // checksum check can fail.
            bytes[100] ^= 1;
            string badCrc = Path.Combine(folder, "crc.set");
            File.WriteAllBytes(badCrc, bytes);

            List<string> refused = new List<string>();
            // Three cases each fail at a different check: a bad CRC, a setup expecting id "OTHER",
            // and addresses moved up by 0x1000 (the size stays 0x8000), so only the address
            // comparison differs. The captions collected must come in that same order.
            foreach (var test in new[] {
                Tuple.Create(NewSetup(), badCrc),
                Tuple.Create(NewSetup("OTHER"), good),
                Tuple.Create(NewSetup("MAF-III", Start + 0x1000, End + 0x1000), good) })
            {
                parsed = null;
                Gui.AnswerMessageBox("OK", refused);
                Assert.False(test.Item1.LoadPreviousSetupFromFile(test.Item2));
                Assert.Null(parsed);
            }
            Assert.Equal(new[] { "Checksum Error.", "Controller ID Error.", "Memory Location Error." }, refused);
            Directory.Delete(folder, true);
        }
    }
}
