/*
 * Tests FormMain as a whole: opening the last setup at start, saving it back byte for byte, and
 * exporting one table column as CSV. MakeSetup builds a setup image in the layout the test expects
 * the program to read: id, start and end addresses, a 10 by 10 setup table with its headers, a
 * count byte, 40 table values, and a CRC-16 over all but the last four bytes. MakeLog builds a log
 * image of header fields followed by pairs of input and output samples. Each test works inside its
 * own temporary folder and deletes it at the end.
 */
using System;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Jalbevel_Crc;
using MAF_FusionIII;
using Xunit;

namespace MafFusion.Tests
{
    /// <summary>The program's window: the setup file at start, Save, Export Table.</summary>
    public class WindowTests
    {
        /// <summary>A log image: the fields ValraNex reads, then count samples of input and output in mV.</summary>
        public static byte[] MakeLog(int count, ushort setupCrc)
        {
            byte[] log = new byte[FormMain.LogEnd - FormMain.LogStart];
            // The version goes at 28, the setup CRC at 32, the sample count at 34, then 100 at 36
            // and 4 at 38. Samples start at 42, four bytes each, with the input i*10 followed by
            // the output i*20; sample 3, for example, writes 30 at 54 and 60 at 56.
            BitConverter.GetBytes(FormMain.VersionMajor).CopyTo(log, 28);
            BitConverter.GetBytes(setupCrc).CopyTo(log, 32);
            BitConverter.GetBytes((short)count).CopyTo(log, 34);
            BitConverter.GetBytes((short)100).CopyTo(log, 36);
            BitConverter.GetBytes((short)4).CopyTo(log, 38);
            for (int i = 0; i < count; i++)
            {
                BitConverter.GetBytes((short)(i * 10)).CopyTo(log, 42 + 4 * i);
                BitConverter.GetBytes((short)(i * 20)).CopyTo(log, 44 + 4 * i);
            }
            return log;
        }

        /// <summary>A setup file as the test writes it: the 10 x 10 setup table and 10 rows of tables.</summary>
        static byte[] MakeSetup()
        {
            byte[] file = new byte[FormMain.SetupEnd - FormMain.SetupStart];
            System.Text.Encoding.Default.GetBytes(FormMain.ControllerId).CopyTo(file, 0);
            BitConverter.GetBytes(FormMain.SetupStart).CopyTo(file, 20);
            BitConverter.GetBytes(FormMain.SetupEnd).CopyTo(file, 24);
            // Bytes 28 and 29 give the setup table's column and row counts, both 10.
            file[28] = 10;
            file[29] = 10;
            int at = 30;
            // put writes v as a two-byte short at the current position and advances it by 2. The
            // blocks therefore follow one another: column headers at 30 to 49, row headers at 50
            // to 69, and cells at 70 to 269, with the count byte at 270.
            Action<int> put = v => { BitConverter.GetBytes((short)v).CopyTo(file, at); at += 2; };
            for (int c = 0; c < 10; c++) put(c * 10);
            for (int r = 0; r < 10; r++) put(r * 100);
            for (int r = 0; r < 10; r++)
                for (int c = 0; c < 10; c++) put((r + c) % 10);
            file[at++] = 10;
            // The test expects these 40 values to be read column by column, 10 to a column: index
            // 25 (column 2, row 5) holds 2500. Index 11 (column 1, row 1) holds 1100, which the
            // grid shows as 1.1.
            for (int i = 0; i < 40; i++) put(i * 100);
            BitConverter.GetBytes(new JalbevelCrc().FastCrc16(0xFFFF, file, file.Length - 4)).CopyTo(file, file.Length - 4);
            return file;
        }

        [Fact]
        public void ThePreviousSetupOpensAtStartInBothGridsAndSavesTheSameBytes()
        {
            string documents = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString());
            string folder = Path.Combine(documents, "Maf Fusion");
            Directory.CreateDirectory(folder);
            string file = Path.Combine(folder, "test.maf");
            File.WriteAllBytes(file, MakeSetup());
            // Last Setup.txt holds the full path of the file that the window opens at start.
            File.WriteAllText(Path.Combine(folder, "Last Setup.txt"), file);
            // The window is given the documents folder and is expected to use its "Maf Fusion"
            // subfolder.
            using (FormMain main = new FormMain(documents))
            {
                main.Show();
                Application.DoEvents();
                Assert.Equal(90m, main.SetupGrid.GetColumnHeaderCellValue(9));
                Assert.Equal(200m, main.SetupGrid.GetRowHeaderCellValue(2));
                Assert.Equal(7m, main.SetupGrid.GetCellValue(new Point(3, 4)));
                Assert.Equal(1.1m, main.TableGrid.GetCellValue(new Point(1, 1)));
                Assert.Equal(2500m, main.TableGrid.GetCellValue(new Point(2, 5)));

                string again = Path.Combine(folder, "again.maf");
                // The save dialog is answered with a new path, and the bytes saved there must
                // equal the source image, CRC included.
                Gui.AnswerFileDialog(again);
                main.Setup.SaveUserSetupToFile();
                Assert.Equal(File.ReadAllBytes(file), File.ReadAllBytes(again));
            }
            Directory.Delete(documents, true);
        }

        [Fact]
        public void ExportTableWritesTheChosenColumnAndNoneWritesNothing()
        {
            using (FormMain main = Gui.NewMain())
            {
                main.Show();
                // 1500 goes in column 2, row 0, so it must appear on the line right after the
                // CSV's heading.
                main.TableGrid.SetCellValue(new Point(2, 0), 1500m);
                Gui.WhenShown<FormSelectExportTable>(f =>
                {
                    Gui.Find<RadioButton>(f, "radioButtonMafOutputFrequency").Checked = true;
                    Gui.Find<Button>(f, "buttonAccept").PerformClick();
                });
                main.ExportTable();
                string csvFolder = Path.Combine(main.Folder, "Csv Files");
                string[] lines = File.ReadAllLines(Path.Combine(csvFolder, "MAF Output Frequency.csv"));
                Assert.Equal("MAF Output Frequency", lines[0]);
                Assert.Equal(1500m, decimal.Parse(lines[1]));
                // The file holds one heading line plus one line per grid row.
                Assert.Equal(main.TableGrid.Rows + 1, lines.Length);

                Gui.WhenShown<FormSelectExportTable>(f => Gui.Find<Button>(f, "buttonCancel").PerformClick());
                main.ExportTable();
                // After Cancel, the CSV folder must still hold only the file written by the first
                // export.
                Assert.Single(Directory.GetFiles(csvFolder));
                Directory.Delete(main.Folder, true);
            }
        }
    }
}
