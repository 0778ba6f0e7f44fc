/*
 * These tests drive ObveLia through FormMain's Controller against a SimulatedController at
 * main.Device. The device answers each request later, on a worker thread, in request order. Each
 * test starts an operation, then pumps the UI with Gui.Pump until an event, a device value or a
 * message box appears. Message boxes and file dialogs are answered ahead of the step that shows
 * them. One list shared within a test collects every progress position. Areas covered are queries,
 * setup write and read-back, log download, and firmware update with its refusals.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using MAF_FusionIII;
using ObveLia;
using Xunit;

namespace MafFusion.Tests
{
    /// <summary>ObveLia as the window joins it, talking to the stand-in controller.</summary>
    public class ControllerTests : IDisposable
    {
        /// <summary>
        /// A new window, controller and device are created per test, so flash and FRAM start fresh
        /// each time.
        /// </summary>
        readonly FormMain main = Gui.NewMain();
        readonly List<int> progress = new List<int>();

        public ControllerTests()
        {
            main.Show();
            // Records each progress position so a test can check that an operation reached 100.
            main.Controller.OnProgressBarPositionChanged += (s, e) => progress.Add(e.ProgressBarPosition);
            Application.DoEvents();
        }

        public void Dispose()
        {
            main.Dispose();
        }

        /// <summary>Answers the next message box with OK, and waits for it.</summary>
        string AwaitMessage()
        {
            // Registers an OK answer that collects captions, pumps up to 30 s until one box is
            // shown, and returns its caption, e.g. "Success...".
            List<string> captions = new List<string>();
            Gui.AnswerMessageBox("OK", captions);
            Assert.True(Gui.Pump(() => captions.Count > 0, 30000), "no message box");
            return captions[0];
        }

        [Fact]
        public void VersionModeAndImageNameArrive()
        {
            uint version = 0;
            string name = null;
            List<UsbMode> modes = new List<UsbMode>();
            main.Controller.OnImageVersionArrived += (s, e) => version = e.VersionNumber;
            main.Controller.OnImageNameArrived += (s, e) => name = e.ImageName;
            main.Controller.OnOperatingModeArrived += (s, e) => modes.Add(e.OperatingMode);
            // The three queries are sent back to back. Only the mode reply is awaited, because the
            // device answers in request order, so version and name arrive first.
            main.Controller.GetVersion();
            main.Controller.GetImagename();
            main.Controller.GetOperatingMode();
            Assert.True(Gui.Pump(() => modes.Count == 1));
            main.Controller.EnterUpdateMode(false, "");
            main.Controller.GetOperatingMode();
            Assert.True(Gui.Pump(() => modes.Count == 2));
            Assert.Equal(FormMain.VersionMajor, version);
            Assert.Equal(FormMain.ControllerId, name);
            // The device starts in RunMode, and EnterUpdateMode switches it to UpdateMode before
            // the second query.
            Assert.Equal("RunMode UpdateMode", string.Join(" ", modes));
        }

        [Fact]
        public void ASetupIsWrittenAndReadBackAndABadOneReported()
        {
            // Distinct values go into one setup cell and one table cell. EraseFlashSetupData is
            // expected to end in "Success..." with progress reaching 100, and the read-back below
            // shows those values reached flash.
            main.SetupGrid.SetCellValue(new Point(3, 4), 7m);
            main.TableGrid.SetCellValue(new Point(2, 1), 1234m);
            main.Controller.EraseFlashSetupData();
            Assert.Equal("Success...", AwaitMessage());
            Assert.Equal(100, progress.Max());

            // The cells are zeroed so that only the read from the device can bring back 7 and
            // 1234.
            main.SetupGrid.SetCellValue(new Point(3, 4), 0m);
            main.TableGrid.SetCellValue(new Point(2, 1), 0m);
            main.Controller.GetFlashSetupData(false);
            Assert.Equal("Success...", AwaitMessage());
            Assert.True(Gui.Pump(() => main.SetupGrid.GetCellValue(new Point(3, 4)) == 7m));
            Assert.Equal(1234m, main.TableGrid.GetCellValue(new Point(2, 1)));

            // XOR with 0x55 changes one byte 100 bytes into the setup region of flash. The next
            // read is expected to report a CRC error.
            main.Device.Flash[FormMain.SetupStart - FormMain.FlashStart + 100] ^= 0x55;
            main.Controller.GetFlashSetupData(false);
            Assert.Equal("Setup Data CRC Error...", AwaitMessage());
        }

        [Fact]
        public void ADataLogIsDownloadedIntoTheCharts()
        {
            // A log of 50 samples at 100 Hz recorded with the setup now in the controller.
            main.Controller.EraseFlashSetupData();
            AwaitMessage();
            byte[] log = WindowTests.MakeLog(50, main.Setup.CalcChecksum());
            log.CopyTo(main.Device.Fram, (int)FormMain.LogStart);
            string saved = null;
            // The save dialog is answered with a new temporary .mdl path, which the test deletes
            // at the end.
            Gui.AnswerFileDialog(name => saved = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".mdl"));
            main.Controller.GetDataLogFromController();
            Assert.Equal("Success...", AwaitMessage());
            Assert.True(Gui.Pump(() => saved != null && File.Exists(saved)));
            Assert.Equal(log, main.DataLog.ByteArrayDataLog);
            DataChartControl.ChartObject input = Gui.Field<DataChartControl.ChartObject>(main, "logInput");
            Assert.Equal(50, input.ChartData.DataSeriesList[0].PointList.Count);
            // The 50th point is expected at time 0.49 s: 49 samples at 0.01 s each.
            Assert.Equal(new PointF(0.49f, 0.49f), input.ChartData.DataSeriesList[0].PointList[49]);
            Assert.Equal(Color.White, input.ChartData.DataSeriesList[0].LineStyle.LineColor);
            // The strip chart's own times follow the log's rate of 100 a second.
            Assert.Equal(0.49f, Gui.Field<List<PointF>>(main.StripChart, "series1")[49].X, 3);
            // The setup kept with the log must equal the 0x8000 bytes of flash starting at
            // SetupStart.
            Assert.Equal(main.Device.Flash.Skip((int)(FormMain.SetupStart - FormMain.FlashStart)).Take(0x8000), main.DataLog.ByteArraySetup);
            File.Delete(saved);
        }

        [Fact]
        public void FirmwareIsBackedUpErasedWrittenAndReset()
        {
            string folder = Path.Combine(main.Folder, "Firmware Updates");
            string update = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".fw");
            // The file carries the running image's id and version 101.
            File.WriteAllBytes(update, MakeFirmware(FormMain.ImageId, 101, "MAF Fusion III v1.01"));
            bool succeeded = false, failed = false;
            main.Controller.OnFirmwareUpdateSuccess += (s, e) => succeeded = true;
            main.Controller.OnFirmwareUpdateFailed += (s, e) => failed = true;

            Gui.AnswerFileDialog(update);
            main.UpdateFirmware();
            Assert.True(Gui.Pump(() => succeeded, 60000));
            byte[] backup = File.ReadAllBytes(Path.Combine(folder, FormMain.ControllerId + ".fw"));
            // The backup is the image plus its 80-byte header. Its version at offset 28 is
            // VersionMajor, the firmware that ran before. Afterwards the device holds version 101
            // and is back in RunMode.
            Assert.Equal(FormMain.FirmwareEnd - FormMain.FirmwareStart + 80, (uint)backup.Length);
            Assert.Equal(FormMain.VersionMajor, BitConverter.ToUInt32(backup, 28));
            Assert.Equal(101u, BitConverter.ToUInt32(main.Device.Flash, (int)(FormMain.VersionAddress - FormMain.FlashStart)));
            Assert.Equal((ushort)UsbMode.RunMode, main.Device.Mode);

            // A file for another image is refused before the erase: the update fails and the
            // controller keeps its firmware.
            File.WriteAllBytes(update, MakeFirmware(0x1234, 102, "Other"));
            Gui.AnswerFileDialog(update);
            main.UpdateFirmware();
            Assert.Equal("File Error.", AwaitMessage());
            Assert.True(Gui.Pump(() => failed));
            Assert.Equal(101u, BitConverter.ToUInt32(main.Device.Flash, (int)(FormMain.VersionAddress - FormMain.FlashStart)));
            File.Delete(update);

            // A backup that cannot be written (a folder holds its name) stops the update before
            // the erase.
            string backupPath = Path.Combine(folder, "MAF Fusion III v1.01.fw");
            File.Delete(backupPath);
            Directory.CreateDirectory(backupPath);
            File.WriteAllBytes(Path.Combine(folder, "new.fw"), MakeFirmware(FormMain.ImageId, 103, "MAF Fusion III v1.03"));
            main.Controller.EnterUpdateMode(true, "new.fw");
            Assert.True(Gui.Pump(() => main.Device.Mode == (ushort)UsbMode.UpdateMode));
            // The update is started directly, with the image id, the flash range, the folder and
            // the file extension.
            main.Controller.UpdateFirmware(FormMain.ImageId, FormMain.FirmwareStart, FormMain.FirmwareEnd, folder, "fw");
            Assert.Equal("", AwaitMessage());
            // The first flash page must not become all 0xFF within 1 s, meaning no erase happened.
            Assert.False(Gui.Pump(() => main.Device.Flash.Take((int)FormMain.PageSize).All(b => b == 0xFF), 1000));
        }

        /// <summary>A firmware file: the 80-byte header, then the image with its version block.</summary>
        static byte[] MakeFirmware(uint imageId, uint version, string name)
        {
            // The Random seeded with 1 fills the file with the same bytes on each call. The header
            // holds the version at offset 28 and the image id at offset 32. The version block is
            // written into a throwaway controller whose flash covers the image and starts at 0xFF.
            // Its 52 bytes are copied to the same offset after the 80-byte header.
            uint size = FormMain.FirmwareEnd - FormMain.FirmwareStart;
            byte[] file = new byte[size + 80];
            new Random(1).NextBytes(file);
            BitConverter.GetBytes(version).CopyTo(file, 28);
            BitConverter.GetBytes(imageId).CopyTo(file, 32);
            UsbLibrary.SimulatedController image = new UsbLibrary.SimulatedController(FormMain.FirmwareStart, size, FormMain.PageSize, 0, 0, 0, 0);
            FormMain.WriteVersionBlock(image, version, imageId, name);
            int at = (int)(FormMain.VersionAddress - FormMain.FirmwareStart);
            Array.Copy(image.Flash, at, file, 80 + at, 52);
            return file;
        }
    }
}
