/*
 * Builds the main window and wires the program's parts together: five tabs of grids and charts,
 * the setup file object SyraLio, the data-log object ValraNex, and ObveLia working through a USB
 * HID port attached to a SimulatedController. Setup images pass through PackSetup and ParseSetup,
 * which turn the grids into bytes and back; log images pass through ParseDataLog into the charts.
 * Controller reports arrive on the port's thread and are handed to the UI thread before ObveLia
 * sees them. ObveLia's events update the status strip and drive the two-step firmware update. The
 * last setup path is kept in a text file and reopened on start.
 */
using System;
using System.Drawing;
using System.IO;
using System.Text;
using System.Windows.Forms;
using DataChartControl;
using Jalbevel_Crc;
using SyraLio;
using ValraNex;

namespace MAF_FusionIII
{
    /// <summary>
    /// The program's window: a tab for each control, the menus that call the file classes and the
    /// controller over USB (here the stand-in device of stubs/UsbLibrary).
    /// </summary>
    public class FormMain : Form
    {
        // The controller's memory, as the host tells the file and USB classes about it.
        public const uint FlashStart = 0x08000000, FlashSize = 0x20000, PageSize = 0x800;
        /// <summary>
        /// Firmware occupies the first 0x4000 bytes of flash; the version block sits 0x3F00 into
        /// it, and the validation word takes the last 4 bytes before FirmwareEnd.
        /// </summary>
        public const uint FirmwareStart = 0x08000000, FirmwareEnd = 0x08004000;
        public const uint VersionAddress = 0x08003F00, ValidationAddress = 0x08003FFC, ValidationCode = 0x12345677;
        /// <summary>
        /// The setup region is 0x8000 bytes starting 0x10000 into flash, which is 16 pages of
        /// PageSize.
        /// </summary>
        public const uint SetupStart = 0x08010000, SetupEnd = 0x08018000;
        /// <summary>
        /// These are offsets into FRAM, not flash: the log takes the first 0x1000 of its 0x2000
        /// bytes.
        /// </summary>
        public const uint FramSize = 0x2000, LogStart = 0x0000, LogEnd = 0x1000;
        public const uint ImageId = 0x4D414633, VersionMajor = 100;
        public const string ControllerId = "MAF Fusion III";
        /// <summary>Bytes before the first sample of a log: the fields ValraNex reads after its data start.</summary>
        public const int LogFieldsSize = 14;

        public readonly TabControl Tabs = new TabControl { Dock = DockStyle.Fill };
        public readonly MenuStrip Menu = new MenuStrip();
        public readonly StatusStrip Status = new StatusStrip();
        public readonly ToolStripProgressBar Progress = new ToolStripProgressBar();
        public readonly ToolStripStatusLabel StatusText = new ToolStripStatusLabel();
        public readonly ValroVio.JalbevelDataGrid SetupGrid = new ValroVio.JalbevelDataGrid { Dock = DockStyle.Fill };
        /// <summary>The four tables, one a column: the order of FormSelectExportTable's choices.</summary>
        public readonly CalleLin.JalbevelGrid TableGrid = new CalleLin.JalbevelGrid { Dock = DockStyle.Fill };
        public readonly DataChart DataChart = new DataChart { Dock = DockStyle.Fill };
        public readonly FenvaRix.FenvaRix Curve = new FenvaRix.FenvaRix { Dock = DockStyle.Fill };
        public readonly StripChart.StripChart StripChart = new StripChart.StripChart { Dock = DockStyle.Fill };

        /// <summary>Documents/Maf Fusion, with the folders the installer makes.</summary>
        public readonly string Folder;
        public readonly SyraLio.SyraLio Setup;
        public readonly ValraNex.ValraNex DataLog;
        public readonly UsbLibrary.UsbHidPort Port = new UsbLibrary.UsbHidPort();
        public readonly UsbLibrary.SimulatedController Device;
        public readonly ObveLia.ObveLia Controller;

        /// <summary>
        /// Created on the first log parse and reused, so later logs replace their points instead of
        /// adding charts.
        /// </summary>
        private ChartObject logInput, logOutput;
        /// <summary>
        /// The single series on the Curve tab. ShowCurve refills this same object, so the chart
        /// gets the new points without the series being added again.
        /// </summary>
        private readonly DataSeries curve = new DataSeries();
        /// <summary>
        /// Set by UpdateFirmware and cleared when an UpdateMode report arrives; while set, the next
        /// such report starts the firmware write.
        /// </summary>
        private bool updateFirmwareInUpdateMode;

        /// <summary>
        /// Personal is the user's Documents folder.
        /// </summary>
        public FormMain() : this(Environment.GetFolderPath(Environment.SpecialFolder.Personal))
        {
        }

        public FormMain(string documents)
        {
            Text = "MAF Fusion III";
            Size = new Size(1000, 700);
            Folder = Path.Combine(documents, "Maf Fusion");
            AddTab("Setup Table", SetupGrid);
            AddTab("Tables", TableGrid);
            AddTab("Data Log", DataChart);
            AddTab("Strip Chart", StripChart);
            AddTab("Curve", Curve);
            // The grids make their cells when their size is set.
            SetupGrid.Columns = 10;
            SetupGrid.Rows = 10;
            // TableGrid needs its four columns before GridColumns is indexed below.
            TableGrid.Columns = 4;
            TableGrid.Rows = 10;
            string[] tables = { "MAF Input #1", "MAF Input #2", "MAF Output Frequency", "MAF Output Voltage" };
            for (int i = 0; i < tables.Length; i++)
            {
                // Column 2, the output frequency, gets 15000 and 0 where the other three columns
                // get 5 and 3.
                TableGrid.GridColumns[i].ColumnFormat = new CalleLin.GridColumnFormat(tables[i], 140, true,
                    0, i == 2 ? 15000 : 5, false, i == 2 ? 0 : 3);
            }
            // Any table edit redraws the curve.
            TableGrid.OnGridChange += (s, e) => ShowCurve();
            StripChart.AxisMaximumY = 5;
            StripChart.DecimalPlaceY = 1;
            StripChart.EnableSeries2 = true;
            StripChart.EnableScrollBar = true;
            Curve.AxisMaxX = 5;
            Curve.AxisTickX = 0.5f;
            Curve.DecimalPlaceAxisX = 1;
            Curve.AxisMaxY = 5;
            Curve.Chart.ChartData.DataSeriesList.Add(curve);

            // Setup must exist before DataLog, which shares its header, and both must exist before
            // ObveLia, which takes them.
            Setup = new SyraLio.SyraLio(new JalbevelSetupHeader(ControllerId, SetupStart, SetupEnd),
                Path.Combine(Folder, "Setup"), "maf", PackSetup, ParseSetup);
            // The tables as they start are the saved state: nothing to ask about yet.
            Setup.CompactData(true);
            // Remembers the current setup path so OnLoad can reopen it on the next start.
            Setup.OnFilenameChanged += (s, e) => File.WriteAllText(LastSetupFile, Setup.FileFullpath);
            DataLog = new ValraNex.ValraNex(Setup.SetupHeader, new ValraNexHeader(ControllerId, LogStart, LogEnd),
                Path.Combine(Folder, "Data Log"), "mdl", ParseDataLog);

            // The device's memory is laid out with the constants above, and its version block is
            // written before the device is attached to the port.
            Device = new UsbLibrary.SimulatedController(FlashStart, FlashSize, PageSize, FramSize, SetupStart, SetupEnd, VersionAddress);
            WriteVersionBlock(Device, VersionMajor, ImageId, ControllerId);
            Port.Attach(Device);
            Controller = new ObveLia.ObveLia(Port, Setup, DataLog, VersionAddress, VersionMajor, PageSize);
            Controller.SetVerificationData(ValidationCode, ValidationAddress, VersionAddress);
            // The port answers on its own thread; ObveLia's callbacks open forms, so they run here.
            Port.ReportReceived += (s, e) => BeginInvoke((Action)(() => Controller.AccessUsbReport(e.Data)));
            Controller.OnImageVersionArrived += (s, e) => StatusText.Text = "Controller version " + e.VersionNumber;
            Controller.OnImageNameArrived += (s, e) => StatusText.Text = "Controller image " + e.ImageName;
            Controller.OnOperatingModeArrived += (s, e) => OperatingModeArrived(e.OperatingMode);
            // A ToolStripProgressBar throws if Value leaves its 0..100 range, so the position is
            // clamped: 130 shows 100 and -5 shows 0.
            Controller.OnProgressBarPositionChanged += (s, e) => Progress.Value = Math.Max(0, Math.Min(100, e.ProgressBarPosition));
            Controller.OnFirmwareUpdateSuccess += (s, e) => StatusText.Text = "Firmware updated";
            Controller.OnFirmwareUpdateFailed += (s, e) => StatusText.Text = "Firmware update failed";

            ToolStripMenuItem file = new ToolStripMenuItem("&File");
            file.DropDownItems.Add("&Open Setup...", null, (s, e) => Setup.LoadSetupFromFile());
            file.DropDownItems.Add("&Save Setup", null, (s, e) => Setup.SaveUserSetupToFile());
            file.DropDownItems.Add("Save Setup &As...", null, (s, e) => Setup.SaveUserSetupFileAs());
            file.DropDownItems.Add(new ToolStripSeparator());
            file.DropDownItems.Add("Open &Data Log...", null, (s, e) => DataLog.LoadDataLogFromFile());
            file.DropDownItems.Add("Save Data &Log As...", null, (s, e) => DataLog.SaveDataLogFileAs(true));
            file.DropDownItems.Add(new ToolStripSeparator());
            file.DropDownItems.Add("&Export Table...", null, (s, e) => ExportTable());
            file.DropDownItems.Add("E&xit", null, (s, e) => Close());
            ToolStripMenuItem controller = new ToolStripMenuItem("&Controller");
            controller.DropDownItems.Add("&Version", null, (s, e) => Controller.GetVersion());
            controller.DropDownItems.Add("&Mode", null, (s, e) => Controller.GetOperatingMode());
            controller.DropDownItems.Add("&Image Name", null, (s, e) => Controller.GetImagename());
            controller.DropDownItems.Add("&Read Setup", null, (s, e) => Controller.GetFlashSetupData(false));
            controller.DropDownItems.Add("&Write Setup", null, (s, e) => Controller.EraseFlashSetupData());
            controller.DropDownItems.Add("&Download Data Log", null, (s, e) => Controller.GetDataLogFromController());
            controller.DropDownItems.Add("&Update Firmware...", null, (s, e) => UpdateFirmware());
            Menu.Items.Add(file);
            Menu.Items.Add(controller);
            Status.Items.Add(Progress);
            Status.Items.Add(StatusText);
            // Tabs is added first because WinForms docks from the last-added control: the menu and
            // status strip take the top and bottom edges before the tab control fills what
            // remains.
            Controls.Add(Tabs);
            Controls.Add(Menu);
            Controls.Add(Status);
            MainMenuStrip = Menu;
        }

        /// <summary>
        /// The file lives in the Maf Fusion folder; its path is built again on each use.
        /// </summary>
        private string LastSetupFile
        {
            get { return Path.Combine(Folder, "Last Setup.txt"); }
        }

        private void AddTab(string title, Control control)
        {
            TabPage page = new TabPage(title);
            page.Controls.Add(control);
            Tabs.TabPages.Add(page);
        }

        /// <summary>The running image's version block: version, image id and zero-ended name.</summary>
        public static void WriteVersionBlock(UsbLibrary.SimulatedController device, uint version, uint imageId, string name)
        {
            // The block's offset in the device's flash is 0x08003F00 - 0x08000000 = 0x3F00: the
            // version goes at 0x3F00, the image id at 0x3F04 and the name from 0x3F08.
            int at = (int)(VersionAddress - device.FlashStart);
            // BitConverter writes in the machine's byte order.
            BitConverter.GetBytes(version).CopyTo(device.Flash, at);
            BitConverter.GetBytes(imageId).CopyTo(device.Flash, at + 4);
            // The added zero ends the name; ASCII encoding turns characters outside its range into
            // '?'.
            byte[] text = Encoding.ASCII.GetBytes(name + "\0");
            text.CopyTo(device.Flash, at + 8);
        }

        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
            // Only a path is stored, so a first run with no such file starts from the default
            // tables.
            if (File.Exists(LastSetupFile))
            {
                Setup.LoadPreviousSetupFromFile(File.ReadAllText(LastSetupFile));
            }
        }

        protected override void OnFormClosing(FormClosingEventArgs e)
        {
            // Both save prompts run before base.OnFormClosing raises FormClosing to any handlers.
            Setup.CheckForUserDataSaveExit();
            DataLog.CheckForDataLogSave();
            base.OnFormClosing(e);
        }

        /// <summary>
        /// The setup image: the header's id and addresses, the setup table (size, headers, cells)
        /// and the four tables, each value as the grids export it, and the CRC at size - 4.
        /// </summary>
        private void PackSetup(byte[] arr)
        {
            JalbevelSetupHeader header = Setup.SetupHeader;
            // Clearing first leaves every byte between the data and the CRC at zero, so the image
            // depends only on the header and the grids.
            Array.Clear(arr, 0, arr.Length);
            Array.Copy(header.StringId, 0, arr, header.OffsetStringId, header.StringId.Length);
            BitConverter.GetBytes(header.MemoryStartAddress).CopyTo(arr, header.OffsetMemoryStartAddress);
            BitConverter.GetBytes(header.MemoryEndAddress).CopyTo(arr, header.OffsetMemoryEndAddress);
            int at = header.OffsetDataStart;
            // The counts are stored as one byte each; ParseSetup reads them first and sizes the
            // grids from them before reading any value.
            arr[at++] = (byte)SetupGrid.Columns;
            arr[at++] = (byte)SetupGrid.Rows;
            // The order is column headers, row headers, then cells row by row; ParseSetup reads in
            // this same order, so the two must change together.
            for (int c = 0; c < SetupGrid.Columns; c++) Put(arr, ref at, SetupGrid.Int16ExportColumnHeaderCellDataAsByteArray(c));
            for (int r = 0; r < SetupGrid.Rows; r++) Put(arr, ref at, SetupGrid.Int16ExportRowHeaderCellDataAsByteArray(r));
            for (int r = 0; r < SetupGrid.Rows; r++)
                for (int c = 0; c < SetupGrid.Columns; c++) Put(arr, ref at, SetupGrid.Int16ExportCellDataAsByteArray(r, c));
            arr[at++] = (byte)TableGrid.Rows;
            // The four tables follow column by column, each with TableGrid.Rows values after the
            // single row-count byte.
            for (int c = 0; c < TableGrid.Columns; c++)
                for (int r = 0; r < TableGrid.Rows; r++) Put(arr, ref at, TableGrid.Int16ExportCellDataAsByteArray(r, c));
            // The CRC is seeded with 0xFFFF and covers everything before the last 4 bytes. Its two
            // bytes go at size - 4, and the final two bytes stay zero from the clear.
            BitConverter.GetBytes(new JalbevelCrc().FastCrc16(0xFFFF, arr, arr.Length - 4)).CopyTo(arr, arr.Length - 4);
        }

        private static void Put(byte[] arr, ref int at, byte[] value)
        {
            // The offset advances by however many bytes the grid exported, so the layout follows
            // the export lengths.
            value.CopyTo(arr, at);
            at += value.Length;
        }

        private static decimal Take(byte[] arr, ref int at, int decimalPlaces)
        {
            // Reads a signed 16-bit value and moves the decimal point left once per place: raw
            // 1234 with 3 places gives 1.234, and raw -1500 gives -1.5.
            decimal value = BitConverter.ToInt16(arr, at);
            at += 2;
            for (int n = 0; n < decimalPlaces; n++) value /= 10;
            return value;
        }

        /// <summary>Puts the cells of a setup image back into the grids.</summary>
        private void ParseSetup(byte[] arr, bool updateFlag)
        {
            int at = Setup.SetupHeader.OffsetDataStart;
            // The sizes come from the image, so an image with other counts resizes the grids
            // before the loops below use them.
            SetupGrid.Columns = arr[at++];
            SetupGrid.Rows = arr[at++];
            // Every value is read back as two bytes, scaled by the decimal places the grid
            // currently has for that kind of cell.
            for (int c = 0; c < SetupGrid.Columns; c++) SetupGrid.SetColumnHeaderCellValue(c, Take(arr, ref at, SetupGrid.ColumnHeaderDecimalPlaces));
            for (int r = 0; r < SetupGrid.Rows; r++) SetupGrid.SetRowHeaderCellValue(r, Take(arr, ref at, SetupGrid.RowHeaderDecimalPlaces));
            for (int r = 0; r < SetupGrid.Rows; r++)
                for (int c = 0; c < SetupGrid.Columns; c++) SetupGrid.SetCellValue(new Point(c, r), Take(arr, ref at, SetupGrid.CellDecimalPlaces));
            TableGrid.Rows = arr[at++];
            for (int c = 0; c < TableGrid.Columns; c++)
                for (int r = 0; r < TableGrid.Rows; r++)
                    TableGrid.SetCellValue(new Point(c, r), Take(arr, ref at, TableGrid.GridColumns[c].ColumnFormat.DecimalPlaces));
            // The curve follows the loaded tables, as it does after an edit.
            ShowCurve();
        }

        /// <summary>
        /// Fills the charts from a log image: after the fields ValraNex reads come the samples,
        /// each the log's struct size long and starting with the MAF input and output in mV.
        /// </summary>
        private void ParseDataLog(byte[] arr)
        {
            int at = DataLog.DataLogHeader.OffsetDataStart + LogFieldsSize;
            // Each sample needs at least 4 bytes for its two Int16 values, so a smaller struct
            // size is raised to 4. A rate below 1 after truncation to an integer becomes 1, so the
            // times below never divide by zero.
            int size = Math.Max(4, (int)DataLog.GetDataStructSizeFromDataLog());
            float rate = Math.Max(1, (int)DataLog.GetSampleRateFromDataLog());
            // The log's own count is capped by the samples the array actually holds: 100 bytes
            // left with a size of 8 allow 12.
            int count = Math.Max(0, Math.Min(DataLog.GetDataCountFromDataLog(), (arr.Length - at) / size));
            if (logInput == null)
            {
                logInput = DataChart.AddChart("MAF Input");
                logInput.YLimMax = 5;
                logInput.ChartData.DataSeriesList.Add(new DataSeries { LineStyle = new LineStyle { LineColor = Color.White } });
                logOutput = DataChart.AddChart("MAF Output");
                logOutput.YLimMax = 5;
                logOutput.ChartData.DataSeriesList.Add(new DataSeries { LineStyle = new LineStyle { LineColor = Color.White } });
            }
            // Clearing the reused series keeps a reload from appending to the previous log.
            logInput.ChartData.DataSeriesList[0].PointList.Clear();
            logOutput.ChartData.DataSeriesList[0].PointList.Clear();
            // The strip chart steps its own times by TickSize, so one tick is one sample; the setter resets it.
            StripChart.TickSize = 1m / (decimal)rate;
            for (int i = 0; i < count; i++, at += size)
            {
                // Sample i is at i / rate seconds, and millivolts become volts: at rate 10, sample
                // 25 with raw 2500 becomes the point (2.5, 2.5).
                PointF input = new PointF(i / rate, BitConverter.ToInt16(arr, at) / 1000f);
                PointF output = new PointF(i / rate, BitConverter.ToInt16(arr, at + 2) / 1000f);
                logInput.ChartData.DataSeriesList[0].PointList.Add(input);
                logOutput.ChartData.DataSeriesList[0].PointList.Add(output);
                StripChart.AddPointSeries1(input.X, input.Y);
                StripChart.AddPointSeries2(output.X, output.Y);
            }
            // The X axis ends at the last sample's time: 101 samples at rate 10 give 10 s. One
            // sample or none gives 1 / rate, so the axis keeps a nonzero span.
            DataChart.SetMaxAxisX(Math.Max(1, count - 1) / rate);
        }

        /// <summary>The curve: MAF output voltage over MAF input #1 of the tables.</summary>
        private void ShowCurve()
        {
            curve.PointList.Clear();
            for (int r = 0; r < TableGrid.Rows; r++)
            {
                curve.PointList.Add(new PointF((float)TableGrid.GetCellValue(new Point(0, r)), (float)TableGrid.GetCellValue(new Point(3, r))));
            }
            // Sorted because a DataSeries keeps its points in X order, and the table rows need not
            // be in that order.
            curve.PointList.Sort((a, b) => a.X.CompareTo(b.X));
            // The new points show only after a repaint.
            Curve.Invalidate();
        }

        /// <summary>The controller must be in update mode first: this asks for it, then for the mode.</summary>
        public void UpdateFirmware()
        {
            // The flag is set before the requests so that the mode answer, which comes back later
            // through OperatingModeArrived, knows to continue.
            updateFirmwareInUpdateMode = true;
            Controller.EnterUpdateMode(false, "");
            Controller.GetOperatingMode();
        }

        private void OperatingModeArrived(ObveLia.UsbMode mode)
        {
            StatusText.Text = "Controller mode " + mode;
            // Any other mode leaves the flag set, so a later UpdateMode report, such as one asked
            // for from the Mode menu, still starts the update.
            if (updateFirmwareInUpdateMode && mode == ObveLia.UsbMode.UpdateMode)
            {
                // Cleared before the update starts, so repeated mode reports do not start it
                // again.
                updateFirmwareInUpdateMode = false;
                Controller.UpdateFirmware(ImageId, FirmwareStart, FirmwareEnd, Path.Combine(Folder, "Firmware Updates"), "fw");
            }
        }

        /// <summary>
        /// Asks which table to export and writes its column as CSV into Csv Files.
        /// </summary>
        public FormSelectExportTable.ExportSelection ExportTable()
        {
            FormSelectExportTable.ExportSelection selection;
            using (FormSelectExportTable form = new FormSelectExportTable())
            {
                form.ShowDialog(this);
                selection = form.GetSelection();
            }
            // With nothing chosen, no file is written.
            if (selection == FormSelectExportTable.ExportSelection.none) return selection;

            // The selection's numeric value indexes the column directly: choice 0 exports MAF
            // Input #1 and choice 3 exports MAF Output Voltage.
            CalleLin.GridCellColumn column = TableGrid.GridColumns[(int)selection];
            StringBuilder csv = new StringBuilder(column.ColumnFormat.Title).AppendLine();
            // Each value goes on its own line under the title, formatted by its own ToString.
            foreach (CalleLin.GridCell cell in column.NumericCellList) csv.AppendLine(cell.Value.ToString());
            string folder = Path.Combine(Folder, "Csv Files");
            // CreateDirectory does nothing if the folder exists; the file is named after the
            // column title and is overwritten on each export.
            Directory.CreateDirectory(folder);
            File.WriteAllText(Path.Combine(folder, column.ColumnFormat.Title + ".csv"), csv.ToString());
            return selection;
        }
    }
}
