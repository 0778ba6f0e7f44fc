/*
 * Holds a device data log and its setup block in fixed-size byte buffers, reads header fields out
 * of the log, and saves and loads both buffers through Windows file dialogs. ValraNexHeader
 * carries a 20-byte identifier, the memory address range whose span sizes the log buffer, and a
 * flag that moves every field offset two bytes later. ValraNex allocates its buffers from the two
 * headers when it is constructed and records a CRC of the log as a baseline. Before a load it
 * compares the current CRC with that baseline, so unsaved changes can be offered for saving. After
 * a save or load the baseline is reset and listeners get the new file name through an event; a
 * load also hands the log to the caller's parse delegate.
 */
using System;
using System.IO;
using System.Windows.Forms;

using Jalbevel_Crc;
using SyraLio;

namespace ValraNex
{
    /// <summary>
    /// Describes where fields sit in the log buffer and how big that buffer is; it holds no log
    /// bytes itself.
    /// </summary>
    public class ValraNexHeader
    {
        /// <summary>
        /// Always 20 bytes, the same as the start-address offset, so the identifier fills exactly
        /// the bytes before the addresses.
        /// </summary>
        private byte[] stringId = new byte[20];
        private const int offsetStringId = 0;
        private const int offsetMemoryStartAddress = 20;
        private const int offsetMemoryEndAddress = 24;
        /// <summary>
        /// Evaluates to 28: the 20-byte identifier plus the two 4-byte addresses.
        /// </summary>
        private const int offsetDataStart = (offsetMemoryStartAddress + 4) + 4;
        private uint memoryStartAddress;
        private uint memoryEndAddress;
        /// <summary>
        /// When true, every offset property adds 2, because the first two bytes of the log then
        /// hold a 16-bit value that GetHeaderSizeInBytes reads.
        /// </summary>
        private bool version2Flag;

        /// <summary>
        /// Leaves version2Flag at its default false, so all offsets are the plain constants.
        /// </summary>
        public ValraNexHeader(string id, uint memStart, uint memEnd)
        {
            byte[] byteTempArray;

            //
            // Serial communications header information.
            //
            byteTempArray = System.Text.Encoding.Default.GetBytes(id);
            // Truncates or zero-pads the encoded id to 20 bytes, for example a 5-byte id becomes
            // those 5 bytes plus 15 zeros. The byte count comes from the encoding, not from the
            // character count.
            Array.Resize<byte>(ref byteTempArray, offsetMemoryStartAddress);
            Array.Copy(byteTempArray, 0, this.stringId, 0, offsetMemoryStartAddress);

            memoryStartAddress = memStart;
            memoryEndAddress = memEnd;
        }

        /// <summary>
        /// Same as the other constructor, but also sets the flag that shifts the offsets by two.
        /// </summary>
        public ValraNexHeader(string id, uint memStart, uint memEnd, bool versionFlag)
        {
            byte[] byteTempArray;

            version2Flag = versionFlag;
            //
            // Serial communications header information.
            //
            byteTempArray = System.Text.Encoding.Default.GetBytes(id);
            Array.Resize<byte>(ref byteTempArray, offsetMemoryStartAddress);
            Array.Copy(byteTempArray, 0, this.stringId, 0, offsetMemoryStartAddress);

            memoryStartAddress = memStart;
            memoryEndAddress = memEnd;
        }

        public bool Version2Flag
        {
            get { return version2Flag; }
            set { version2Flag = value; }
        }

        public byte[] StringId
        {
            get { return stringId; }
        }

        /// <summary>
        /// Gives 0, or 2 when Version2Flag is set.
        /// </summary>
        public int OffsetStringId
        {
            get
            {
                if (Version2Flag)
                {
                    return 2;
                }
                else
                {
                    return 0;
                }
            }
        }

        public uint MemoryStartAddress
        {
            get { return memoryStartAddress; }
        }

        /// <summary>
        /// Gives 20, or 22 when Version2Flag is set.
        /// </summary>
        public int OffsetMemoryStartAddress
        {
            get
            {
                if (Version2Flag)
                {
                    return offsetMemoryStartAddress + 2;
                }
                else
                {
                    return offsetMemoryStartAddress;
                }
                }
        }

        public uint MemoryEndAddress
        {
            get { return memoryEndAddress; }
        }

        /// <summary>
        /// Gives 24, or 26 when Version2Flag is set. ValraNex reads only OffsetDataStart.
        /// </summary>
        public int OffsetMemoryEndAddress
        {
            get
            {
                if (Version2Flag)
                {
                    return offsetMemoryEndAddress + 2;
                }
                else
                {
                    return offsetMemoryEndAddress;
                }
            }
        }

        /// <summary>
        /// Gives 28, or 30 when Version2Flag is set. The ValraNex getters read their fields
        /// relative to this offset.
        /// </summary>
        public int OffsetDataStart
        {
            get
            {
                if (Version2Flag)
                {
                    return offsetDataStart + 2;
                }
                else
                {
                    return offsetDataStart;
                }
            }
        }

        /// <summary>
        /// This is unsigned subtraction, so memEnd must not be below memStart. Otherwise the result
        /// wraps to a huge value and the (int) casts in the ValraNex constructor do not give a
        /// usable array size. For example, start 0x1000 and end 0x1400 give 1024 bytes.
        /// </summary>
        public uint GetDataLogArraySize()
        {
            return memoryEndAddress - memoryStartAddress;
        }
    }

    /// <summary>
    /// Owns the setup and log buffers, tracks whether the log has changed since it was last loaded
    /// or saved, and drives the file dialogs.
    /// </summary>
    public class ValraNex
    {
        JalbevelSetupHeader setupHeader;
        /// <summary>
        /// Sized from setupHeader when constructed; this class only writes it to and reads it from
        /// files as a whole block and never interprets its bytes.
        /// </summary>
        byte[] byteArraySetup;

        //
        // Datalog information.
        //
        ValraNexHeader dataLogHeader;
        byte[] byteArrayDataLog;
        /// <summary>
        /// Allocated at the same size as the log buffer and only exposed through
        /// ByteTempArrayDataLog.
        /// </summary>
        byte[] byteTempArrayDataLog;
        uint dataLogSize;
        JalbevelCrc crcCalc = new JalbevelCrc();
        /// <summary>
        /// CRC baseline of the log; a differing CalcChecksum result means the log changed since
        /// construction, the last save or the last load.
        /// </summary>
        ushort dataChecksum;

        //
        // File I/O for saving to disk information.
        //
        Stream myStream;
        String stringFilename;
        String stringFilenameExstension;
        String pathDataLog;

        //
        // Notify programmatic events.
        //
        public delegate void parseDataLogDelegate(byte[] arr);
        /// <summary>
        /// Called with the log buffer after a successful load.
        /// </summary>
        private parseDataLogDelegate parseDataLog;

        //
        // Class Constructor.
        //
        public ValraNex(JalbevelSetupHeader sHeader, ValraNexHeader dHeader, String path, String fileExstension,
                             parseDataLogDelegate pdl)
        {
            setupHeader = sHeader;
            dataLogHeader = dHeader;

            pathDataLog = path;
            stringFilenameExstension = fileExstension;
            // For example, extension "dlg" gives "Untitled.dlg" until a save or load replaces it.
            stringFilename = "Untitled." + stringFilenameExstension;

            dataLogSize = dataLogHeader.GetDataLogArraySize();

            // The buffer sizes are fixed here, and loading later fills these same arrays instead
            // of resizing them.
            byteArraySetup = new byte[(int)(setupHeader.GetSetupArraySize())];
            byteArrayDataLog = new byte[(int)dataLogSize];
            byteTempArrayDataLog = new byte[(int)dataLogSize];

            parseDataLog = pdl;

            // Takes the baseline from the freshly zeroed log, so CheckForDataLogSave prompts only
            // after the buffer contents change.
            InitializeChecksum();

        }

        public String Filename
        {
            get { return stringFilename; }
        }

        public Byte[] ByteArraySetup
        {
            get { return byteArraySetup; }
        }

        public Byte[] ByteArrayDataLog
        {
            get { return byteArrayDataLog; }
        }

        public Byte[] ByteTempArrayDataLog
        {
            get { return byteTempArrayDataLog; }
        }

        public ValraNexHeader DataLogHeader
        {
            get { return dataLogHeader; }
        }

        public uint DataLogSize
        {
            get { return dataLogSize; }
        }

        public ushort Checksum
        {
            get { return dataChecksum; }
        }

        
        public parseDataLogDelegate ParseDataLog
        {
            get { return parseDataLog; }
        }

        /// <summary>
        /// Returns true, so SaveDataLogFileAs always takes the dialog branch.
        /// </summary>
        public Boolean GetDataValid()
        {
            return true;
        }

        /// <summary>
        /// Returns 0 unless Version2Flag is set; in that case it reads bytes 0–1 of the log as a
        /// 16-bit value.
        /// </summary>
        public short GetHeaderSizeInBytes()
        {
            short sTempData = 0;
            if (dataLogHeader.Version2Flag){
                sTempData = BitConverter.ToInt16(byteArrayDataLog, 0);
            }
            return sTempData;
        }
        /// <summary>
        /// All these getters read in BitConverter's host byte order. With the flag clear this reads
        /// bytes 28–31; with it set, bytes 30–33.
        /// </summary>
        public UInt32 GetControllerVersionId()
        {
            return BitConverter.ToUInt32(byteArrayDataLog, dataLogHeader.OffsetDataStart);
        }

        /// <summary>
        /// Fields follow the version id without gaps: 2-byte values at +4, +6, +8, +10 and +12, so
        /// with the flag clear the reserved field ends at byte 41.
        /// </summary>
        public UInt16 GetSetupCrcFromDataLog()
        {
            return BitConverter.ToUInt16(byteArrayDataLog, dataLogHeader.OffsetDataStart + 4);
        }

        /// <summary>
        /// With the flag clear this reads bytes 34–35; with it set, bytes 36–37.
        /// </summary>
        public Int16 GetDataCountFromDataLog()
        {
            return BitConverter.ToInt16(byteArrayDataLog, dataLogHeader.OffsetDataStart + 6);
        }

        public short GetSampleRateFromDataLog()
        {
            return BitConverter.ToInt16(byteArrayDataLog, dataLogHeader.OffsetDataStart + 8);
        }

        public short GetDataStructSizeFromDataLog()
        {
            return BitConverter.ToInt16(byteArrayDataLog, dataLogHeader.OffsetDataStart + 10);
        }

        public short GetReserved1()
        {
            return BitConverter.ToInt16(byteArrayDataLog, dataLogHeader.OffsetDataStart + 12);
        }

        /// <summary>
        /// The CRC of the whole log; InitializeChecksum stores it as the baseline that
        /// CheckForDataLogSave compares against.
        /// </summary>
        public ushort CalcChecksum()
        {
            // Seeded with 0xFFFF and run over every byte of the buffer, header bytes included, not
            // just the part the data count covers.
            return crcCalc.FastCrc16(0xFFFF, byteArrayDataLog, byteArrayDataLog.Length);
        }

        /// <summary>
        /// Called by the constructor, after a successful save and after a successful load.
        /// </summary>
        public void InitializeChecksum()
        {
            dataChecksum = CalcChecksum();
        }

        //
        //Saves the DataLog to a file.
        //
        public void SaveDataLogFileAs(Boolean saveWithDateTime)
        {
            String sFilterString;

            try
            {

                if (!GetDataValid())
                {
                    String sMessage = "No valid Data to Save!" +
                                      "\r\n\r\n" +
                                      "You must download a Data Log from the controller or" +
                                      "\r\n" +
                                      "Open a previously saved Data Log file before saving.";

                    MessageBox.Show(sMessage, "Error...", MessageBoxButtons.OK, MessageBoxIcon.Hand);
                }
                else
                {

                    SaveFileDialog saveFileDialog = new SaveFileDialog();

                    String pathCurrent = pathDataLog;

                    // Creates the folder first so the dialog can open in it.
                    if (!Directory.Exists(pathCurrent))
                    {
                        DirectoryInfo di = Directory.CreateDirectory(pathCurrent);
                    }

                    // With extension "dlg" this gives "(*.dlg)|*.dlg|All files (*.*)|*.*";
                    // FilterIndex 1 selects the first pair.
                    sFilterString = "(*." + stringFilenameExstension + ")|*." + stringFilenameExstension +
                                    "|All files (*.*)|*.*";

                    if (saveWithDateTime == true)
                    {
                        DateTime dt = DateTime.Now;
                        String strDateTime = dt.ToString("F");
                        // Colons from the time part cannot appear in Windows file names, so a time
                        // such as 3:05:12 becomes 3-05-12.
                        strDateTime = strDateTime.Replace(':', '-');
                        saveFileDialog.FileName = "Data " + strDateTime;
                    }
                    else
                    {
                        saveFileDialog.FileName = Filename;
                    }

                    saveFileDialog.InitialDirectory = pathCurrent;
                    saveFileDialog.Filter = sFilterString;
                    saveFileDialog.FilterIndex = 1;
                    saveFileDialog.RestoreDirectory = true;
                    // With no extension typed, DefaultExt is appended, so the saved name matches
                    // the filter.
                    saveFileDialog.AddExtension = true;
                    saveFileDialog.DefaultExt = stringFilenameExstension;

                    if (saveFileDialog.ShowDialog() == DialogResult.OK)
                    {

                        if ((myStream = saveFileDialog.OpenFile()) != null)
                        {
                            BinaryWriter writeBinary = new System.IO.BinaryWriter(myStream);

                            // Setup first, then log, with no length prefix; the load reads the
                            // same two blocks in the same order.
                            writeBinary.Write(byteArraySetup);
                            writeBinary.Write(byteArrayDataLog);

                            myStream.Close();

                            // Resets the baseline after writing, so CheckForDataLogSave does not
                            // prompt for data that was just saved.
                            InitializeChecksum();
                            stringFilename = saveFileDialog.FileName;
                            // Keeps only the file name without its folder, for Filename and for
                            // the event.
                            stringFilename = Path.GetFileName(stringFilename);
                            FilenameChanged(new FilenameChangeArgs(stringFilename));
                        }

                    }
                }
            }
            catch
            {
                // Any exception lands here, including one from the dialog or from creating the
                // folder.
                if (myStream != null)
                {
                    myStream.Close();
                }
                MessageBox.Show("Error Saving File", "File I/O Error", MessageBoxButtons.OK, MessageBoxIcon.Hand);
            }
        }

        public void LoadDataLogFromFile()
        {
            try
            {

                // May show a prompt and a save dialog; the load goes on even if the user declines
                // or cancels the save.
                CheckForDataLogSave();

                OpenFileDialog openFileDialog = new OpenFileDialog();


                String pathCurrent = pathDataLog;

                if (!Directory.Exists(pathCurrent))
                {
                    DirectoryInfo di = Directory.CreateDirectory(pathCurrent);
                }

                String sFilterString = "(*." + stringFilenameExstension + ")|*." + stringFilenameExstension +
                                       "|All files (*.*)|*.*";

                openFileDialog.InitialDirectory = pathCurrent;
                openFileDialog.Filter = sFilterString;
                openFileDialog.FilterIndex = 1;
                openFileDialog.RestoreDirectory = true;
                // Offers the current name, such as "Untitled.dlg" before any save or load.
                openFileDialog.FileName = stringFilename;

                if (openFileDialog.ShowDialog() == DialogResult.OK)
                {

                    if ((myStream = openFileDialog.OpenFile()) != null)
                    {
                        BinaryReader reader = new System.IO.BinaryReader(myStream);

                        // The sizes come from the headers, not from the file, so the file must
                        // match the current setup and log sizes. A shorter file is refused before
                        // either buffer is overwritten.
                        if (myStream.Length < byteArraySetup.Length + byteArrayDataLog.Length)
                            throw new EndOfStreamException();
                        // Fills the existing arrays in the order they were saved; bytes after the
                        // two blocks are ignored.
                        reader.Read(byteArraySetup, 0, byteArraySetup.Length);
                        reader.Read(byteArrayDataLog, 0, byteArrayDataLog.Length);

                        myStream.Close();

                        stringFilename = openFileDialog.FileName;
                        stringFilename = Path.GetFileName(stringFilename);

                        // The baseline is taken before parsing, so it reflects the bytes exactly
                        // as read from the file.
                        InitializeChecksum();
                        // Any exception thrown by the caller's delegate is caught below and
                        // reported as an error opening the file.
                        ParseDataLog(byteArrayDataLog);

                        stringFilename = openFileDialog.FileName;
                        stringFilename = Path.GetFileName(stringFilename);
                        FilenameChanged(new FilenameChangeArgs(stringFilename));

                    }
                }
            }
            catch
            {
                if (myStream != null)
                {
                    myStream.Close();
                }
                MessageBox.Show("Error Opening File", "File I/O Error", MessageBoxButtons.OK, MessageBoxIcon.Hand);
            }
        }

        public void CheckForDataLogSave()
        {
            DialogResult result;

            // Compares the log's current CRC with the baseline from the last construction, save or
            // load.
            if (CalcChecksum() != Checksum)
            {
                result = MessageBox.Show("Save active data log to file? (Data that is currently being viewed)",
                                         "Data log save.", MessageBoxButtons.YesNo, MessageBoxIcon.Question);

                if (result == DialogResult.Yes)
                {
                    // Passing false offers the current Filename instead of a date-and-time name.
                    SaveDataLogFileAs(false);
                }
            }
        }

        //
        // Programmatic event notification section.
        //
        public class FilenameChangeArgs : EventArgs
        {
            /// <summary>
            /// The name without its folder path, as set by the save and load methods.
            /// </summary>
            private String fileName;

            public FilenameChangeArgs(String s)
            {
                fileName = s;
            }

            public String Filename
            {
                get { return fileName; }
            }
        }

        public delegate void onFilenameChanged(Object o, FilenameChangeArgs args);

        /// <summary>
        /// Raised after each successful save or load, carrying the new file name.
        /// </summary>
        public event onFilenameChanged OnFilenameChanged;

        protected void FilenameChanged(FilenameChangeArgs e)
        {
            // Skips raising the event when no handler is attached, which would otherwise throw a
            // NullReferenceException.
            if (OnFilenameChanged != null)
            {
                OnFilenameChanged(this, e);
            }
        }
    }
}
