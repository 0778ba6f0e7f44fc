/*
 * Talks to a USB HID controller by request and reply. Each operation fills a 64-byte report with a
 * command byte and its arguments, then sends it, or queues it while a reply is outstanding;
 * AccessUsbReport routes each reply by its echoed command byte. Longer jobs are chains: reading or
 * saving the setup region, downloading the FRAM data log, and backing up and reflashing firmware.
 * A stage stores its callback in one of the Flash/Fram delegate fields, and each reply handler
 * advances the address by the acknowledged count, asks for the next chunk, and at the end clears
 * the delegate and starts the next stage. Progress goes out through events or the update status
 * form, and failures through message boxes.
 */
using System;
using System.IO;
using System.Windows.Forms;
using System.Collections.Generic;
using UsbLibrary;
using ValraNex;
using SyraLio;
using Jalbevel_Crc;
using Jalbevel_InformationBox;

namespace ObveLia
{
    /// <summary>
    /// One instance holds the state of every chain. There is a single delegate per kind of
    /// transfer, so starting a new chain of one kind replaces the stage of any chain of that kind
    /// still running, and later replies then reach the new stage instead of the old one.
    /// </summary>
    public class ObveLia
    {
       private const short MAX_PACKET_SIZE = 63;
        /// <summary>
        /// Chunk size for every multi-step flash and FRAM transfer. Request data starts at byte 8
        /// of a 64-byte report, so 52 leaves room to spare. Reading the 52-byte version block from
        /// its address also yields the version word, the id word and 44 name bytes.
        /// </summary>
        private const ushort MAX_BYTE_COUNT = 52;
        private const ushort MAX_WORD_COUNT = 26;
        /// <summary>
        /// Size of the header kept ahead of the image bytes in byteArrayFirmwareImage and in the
        /// backup file. The StringId comes first, then the start and end addresses, then version,
        /// id and name from byte 28, so an image byte sits 80 places after its offset from the
        /// start address.
        /// </summary>
        private const uint FIRMWARE_HEADER_SIZE = 80;

        /// <summary>
        /// Filled by GetImagenameCallback from the 44 bytes that follow the version and id words,
        /// and handed to OnImageNameArrived listeners.
        /// </summary>
        private string controllerFlashImageName = "";
        /// <summary>
        /// Name read from the controller during an update. It becomes the backup file name before
        /// the extension, and IsPathInFolder checks it first.
        /// </summary>
        private string firmwareImageName = "";
        private string imageFileExstension = "";
        private string imageFullPath = "";
        /// <summary>
        /// Image id given to UpdateFirmware. It is compared with the id the controller reports, to
        /// decide on a backup, and with the id stored in a loaded file, to accept or refuse that
        /// file.
        /// </summary>
        private uint firmwareImageId;
        /// <summary>
        /// These three defaults stand until SetVerificationData replaces them. Both loaders stamp
        /// the validation code into the buffer at the validation address. LoadFlashImage reads the
        /// file's version word at the version address.
        /// </summary>
        private uint firmwareValidationCode = 0x12345677;
        private uint firmwareValidationAddress = 0x0806FFFC;
        private uint firmwareVersionAddress = 0x0807F800;
        /// <summary>
        /// Version and id words read from the first 8 bytes of the controller's version block
        /// during an update. They are copied into header bytes 28..35 of the firmware buffer.
        /// </summary>
        private uint imageId;
        private uint imageVersion;
        /// <summary>
        /// Flash address of the version block: version word at +0, id at +4, name from +8. Supplied
        /// by the constructor.
        /// </summary>
        private uint imageVersionAddress;
        /// <summary>
        /// Lowest version word LoadFlashImage accepts. The constructor replaces the default of 100
        /// with its versionMajor argument.
        /// </summary>
        private uint imageVersionMajor = 100;
        /// <summary>
        /// Firmware range for the current update. The end is exclusive: chains run while the next
        /// address is below firmwareEndAddress, and the buffer holds end - start image bytes after
        /// the header.
        /// </summary>
        private uint firmwareStartAddress;
        private uint firmwareEndAddress;
        /// <summary>
        /// Step of both erase chains. Each erase reply moves the address on by this amount, so it
        /// must be above zero for a chain to reach its end address.
        /// </summary>
        private uint flashPageEraseSize;
        private uint controllerFlashImageVersion;
        /// <summary>
        /// Created by UpdateFirmware at end - start + 80 bytes. The backup read fills it first,
        /// then a loaded file overwrites it from byte 0, and the write stage sends it from byte 80
        /// onward.
        /// </summary>
        private byte[] byteArrayFirmwareImage;
        private string pathFirmwareBackup = "";
        private string firmwareFile = "";
        /// <summary>
        /// Set by GetFlashSetupData and read only when the setup checksum arrives. When true, the
        /// success box is skipped, and a checksum mismatch enters update mode instead of showing an
        /// error.
        /// </summary>
        private bool updateFlag;
        /// <summary>
        /// Chooses the file source in EraseFlashData. When true, the named file in the backup
        /// folder is loaded; when false, the user picks a file in a dialog.
        /// </summary>
        private bool autoUpdateFlag;
        /// <summary>
        /// Kept as a field so the catch blocks of the save and load methods can close whichever
        /// stream was opened last.
        /// </summary>
        private Stream myStream;

        Jalbevel_Crc.JalbevelCrc crcCalc = new Jalbevel_Crc.JalbevelCrc();

        /// <summary>
        /// Created by UpdateFirmware. Every firmware-chain callback updates it, and each error path
        /// in that chain closes it.
        /// </summary>
        FormUpdateStatus formStatus;
        ValraNex.ValraNex dataLog;
        SyraLio.SyraLio setupData;
        private UsbMode operatingMode;
        private UsbHidPort usbPort;

        private delegate void ReadFlashDelegate(uint Address, ushort NumberOfBytes, byte[] byteArray);
        /// <summary>
        /// Current stage of whichever flash-read chain is active. ReadFlashCallback forwards each
        /// reply here; while it is null, flash-read replies are decoded and dropped.
        /// </summary>
        ReadFlashDelegate FlashReadFunction = null;

        private delegate void WriteFlashDelegate(uint Address, ushort NumberOfBytes);
        /// <summary>
        /// Current stage of the flash-write chain, for either the setup save or the firmware write.
        /// It receives the address and count the controller acknowledged.
        /// </summary>
        WriteFlashDelegate FlashWriteFunction = null;

        private delegate void EraseFlashDelegate(uint Address);
        /// <summary>
        /// Current stage of an erase chain. It receives the page address the controller reports as
        /// erased, or zero on error.
        /// </summary>
        EraseFlashDelegate FlashEraseFunction = null;

        public delegate void ReadFramDelegate(uint Address, ushort NumberOfBytes, byte[] byteArray);
        /// <summary>
        /// Stage of the data log download. It is also the lock that GetDataLogFromController tests
        /// before starting a second download.
        /// </summary>
        ReadFramDelegate FramReadFunction = null;

        public delegate void WriteFramDelegate(uint Address, ushort NumberOfBytes);
        WriteFramDelegate FramWriteFunction = null;

        /// <summary>
        /// True from the moment a report is sent until a reply arrives with nothing left in the
        /// queue. While true, SendUsbReport queues instead of sending.
        /// </summary>
        bool usbBusy = false;

        /// <summary>
        /// Requests waiting for the next reply. AccessUsbReport takes one from the end each time a
        /// reply arrives.
        /// </summary>
        private List<byte[]> usbSendList = new List<byte[]>();

        /// <summary>
        /// Stores the port and the two data holders this class reads and fills. The address, major
        /// version and page size fixed here apply to every later update and erase chain.
        /// </summary>
        public ObveLia(UsbHidPort uPort, SyraLio.SyraLio sd, ValraNex.ValraNex dl, uint versionAddress, uint versionMajor, uint pageSize)
        {
            usbPort = uPort;
            setupData = sd;
            dataLog = dl;
            imageVersionAddress = versionAddress;
            imageVersionMajor = versionMajor;
            flashPageEraseSize = pageSize;
        }

        /// <summary>
        /// Clears all pending callbacks and the busy flag, abandoning any multi-step transfer in
        /// progress.
        /// </summary>
        public void ResetDeviceAccess()
        {
            // The send queue is left as it is, so requests already queued still go out as replies
            // arrive.
            usbBusy = false;
            FramReadFunction = null;
            FramWriteFunction = null;
            FlashReadFunction = null;
            FlashEraseFunction = null;
            FlashWriteFunction = null;
        }

        /// <summary>
        /// The new values take effect the next time a firmware file is loaded, which happens in
        /// EraseFlashData, so they must be set before an update reaches that stage.
        /// </summary>
        public void SetVerificationData(uint validationCode, uint validationAddress, uint versionAddress)
        {
            firmwareValidationCode = validationCode;
            firmwareValidationAddress = validationAddress;
            firmwareVersionAddress = versionAddress;
        }
        /// <summary>
        /// Returns null when no device is attached, when the output report is not 64 bytes long, or
        /// when an exception is thrown. Callers treat null as "nothing sent". Every byte past the
        /// command starts at zero because the array is new.
        /// </summary>
        public byte[] BuildUsbRequest(UsbCommand Command)
        {
            try
            {
                if (usbPort.SpecifiedDevice == null)
                {
                    return null;
                }
                byte[] usbLocalBuffer;
                usbLocalBuffer = new byte[usbPort.SpecifiedDevice.OutputReportLength];
                // Only 64-byte reports are supported: report id 2 in byte 0, the command in byte
                // 1, and arguments from byte 2.
                if (usbLocalBuffer.Length != 64)
                {
                    return null;
                }
                usbLocalBuffer[0] = 2;
                usbLocalBuffer[1] = (byte)Command;
 
                return usbLocalBuffer;
            }
            catch
            {
                return null;
            }
        }
 

        /// <summary>
        /// Lets outside code read the flag or force it, for example to clear it after a reply that
        /// never came, so that sending can resume.
        /// </summary>
        public bool UsbBusy
        {
            get { return usbBusy; }
            set { usbBusy = value; }
        }

        /// <summary>
        /// Sends a report, or queues it while another request is outstanding. Any exception is
        /// shown in a message box rather than passed to the caller, so the boolean from ReadFlash
        /// and the other request methods only says a request buffer was built.
        /// </summary>
        public void SendUsbReport(byte[] data)
        {
            try
            {
                if (usbPort.SpecifiedDevice != null)
                {
                    // While a request is outstanding, new ones are queued instead of sent. If more
                    // than 20 pile up, the queue is dropped and the busy flag cleared so that
                    // sending can resume.
                    if (usbBusy == true)
                    {
                        this.usbSendList.Add(data);
                        // For example, with 20 requests already waiting, the 21st Add makes Count
                        // 21, and the new request is dropped along with the rest.
                        if (this.usbSendList.Count > 20)
                        {
                            usbSendList.Clear();
                            usbBusy = false;
                        }
                    }
                    else
                    {
                        usbBusy = true;
                        usbPort.SpecifiedDevice.SendData(data);
                    }
                }
                else
                {
                    // Boot Unknown Command sent when board is not there!!!
                    if (data[1] != 200)
                    {
                        MessageBox.Show("Sorry but your controller is not present. Plug it in!", "USB Error", MessageBoxButtons.OK, MessageBoxIcon.Hand);

                    }
                }
            }
            catch (Exception ex)
            {
              MessageBox.Show(ex.ToString());
            }

        }

        /// <summary>
        /// Must receive every input report from the device, or the queue and the chains stop
        /// moving. The queue is served before the reply is dispatched, so a callback that sends its
        /// next request finds usbBusy still true when more requests are waiting, and its request is
        /// queued behind them.
        /// </summary>
        public void AccessUsbReport(byte[] byteUsbData)
        {
            byte[] dataBuffer;

            // Each reply releases the next queued request. The list is taken from its end, so
            // queued requests go out newest first.
            if (usbSendList.Count > 0)
            {
                dataBuffer = usbSendList[usbSendList.Count - 1];
                usbSendList.RemoveAt(usbSendList.Count - 1);
                // The queued report goes straight to the device rather than through SendUsbReport,
                // so usbBusy stays true, and the next reply releases the next queued request.
                usbPort.SpecifiedDevice.SendData(dataBuffer);
            }
            else
            {
                // Clearing the flag before dispatch is what lets the callback below send its
                // follow-up request at once.
                usbBusy = false;
            }

            // Byte 1 of every reply echoes the command code, and the callback for that command is
            // dispatched from it.
            UsbCommand cmd = (UsbCommand)byteUsbData[1];
            try
            {
                // Commands with no case here, such as EnterUpdateMode and ResetMcu, still release
                // the queue but run no callback.
                switch (cmd)
                {
                    case UsbCommand.ReadFlash:
                        this.ReadFlashCallback(byteUsbData);
                        break;
                    case UsbCommand.EraseFlashPage:
                        this.EraseFlashCallback(byteUsbData);
                        break;
                    case UsbCommand.WriteFlash:
                        this.WriteFlashCallback(byteUsbData);
                        break;
                    case UsbCommand.ReadFram:
                        this.ReadFramCallback(byteUsbData);
                        break;
                    case UsbCommand.WriteFram:
                        this.WriteFramCallback(byteUsbData);
                        break;
                    case UsbCommand.CheckData:
                        this.CheckDataCallback(byteUsbData);
                        break;
                    case UsbCommand.GetVersion:
                        this.GetVersionCallback(byteUsbData);
                        break;
                    case UsbCommand.GetMode:
                        this.GetOperatingModeCallback(byteUsbData);
                        break;
                    case UsbCommand.ControllerActivated:
                        // The reset below drops every chain's stage, so a transfer in progress
                        // stops at this reply.
                        MessageBox.Show("No USB communication allowed while Controller is Activated.", "Error - controller activated.", MessageBoxButtons.OK);
                        this.ResetDeviceAccess();
                        break;
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.ToString());
            }

        }


        // Read/Write Fram operations *************************************************

        // USB Read Fram has reply up to 52 bytes ( 26 words of 2 bytes each )*************
        public bool ReadFram(uint Address, ushort NumberOfBytes)
        {
            byte[] requestBuffer = this.BuildUsbRequest(UsbCommand.ReadFram);
            int byteCount = 2;
            bool retVal = false;

            if (requestBuffer != null)
            {
                byte[] addBytes = BitConverter.GetBytes(Address);
                byte[] lenBytes = BitConverter.GetBytes(NumberOfBytes);

                addBytes.CopyTo(requestBuffer, byteCount);
                byteCount = byteCount + addBytes.Length;
                lenBytes.CopyTo(requestBuffer, byteCount);

                this.SendUsbReport(requestBuffer);
                retVal = true;
            }
            return retVal;
        }

        public delegate void onImageVersionArrived(object o, ImageVersionArgs args);
        /// <summary>
        /// Raised from GetVersionCallback with the 32-bit value from reply bytes 2..5.
        /// </summary>
        public event onImageVersionArrived OnImageVersionArrived;
        public class ImageVersionArgs : EventArgs
        {
            private uint versionNumber;
            public ImageVersionArgs(uint v)
            { this.versionNumber = v; }
            public uint VersionNumber
            { get { return this.versionNumber; } }
        }

        /// <summary>
        /// Handlers run on whatever thread called AccessUsbReport, because this is invoked straight
        /// from the reply dispatch.
        /// </summary>
        protected void SendImageVersionArrivedEvent(ImageVersionArgs e)
        {
            if (OnImageVersionArrived != null)
            {
                OnImageVersionArrived(this, e);
            }
        }


        public delegate void onOperatingModeArrived(object o, OperatingModeArgs args);
        /// <summary>
        /// Raised from GetOperatingModeCallback with the 16-bit value from reply bytes 2..3, cast
        /// to UsbMode.
        /// </summary>
        public event onOperatingModeArrived OnOperatingModeArrived;
        public class OperatingModeArgs : EventArgs
        {
            private UsbMode controllerOperatingMode;
            public OperatingModeArgs(UsbMode m)
            { this.controllerOperatingMode = m; }
            public UsbMode OperatingMode
            { get { return this.controllerOperatingMode; } }
        }

        protected void SendOperatingModeArrivedEvent(OperatingModeArgs e)
        {
            if (OnOperatingModeArrived != null)
            {
                OnOperatingModeArrived(this, e);
            }
        }

        public delegate void onImageNameArrived(object o, ImageNameArgs args);
        /// <summary>
        /// Raised once the name read started by GetImagename arrives and has been cut at its first
        /// zero byte.
        /// </summary>
        public event onImageNameArrived OnImageNameArrived;
        public class ImageNameArgs : EventArgs
        {
            private string imageName;
            public ImageNameArgs(string s)
            { this.imageName = s; }
            public string ImageName
            { get { return this.imageName; } }
        }

        protected void SendImageNameArrivedEvent(ImageNameArgs e)
        {
            if (OnImageNameArrived != null)
            {
                OnImageNameArrived(this, e);
            }
        }

        public delegate void onProgressBarPositionChanged(object o, ProgressBarPositionArgs args);
        /// <summary>
        /// Carries a 0..100 percentage for the setup and data log chains; the firmware chain
        /// reports to formStatus instead. These chains send 0 when they finish or fail, which
        /// resets the bar.
        /// </summary>
        public event onProgressBarPositionChanged OnProgressBarPositionChanged;
        public class ProgressBarPositionArgs : EventArgs
        {
            private int progressBarPosition;
            public ProgressBarPositionArgs(int p)
            { this.progressBarPosition = p; }
            public int ProgressBarPosition
            { get { return this.progressBarPosition; } }
        }

        protected void SendProgressBarPositionChangedEvent(ProgressBarPositionArgs e)
        {
            if (OnProgressBarPositionChanged != null)
            {
                OnProgressBarPositionChanged(this, e);
            }

        }


        /// <summary>
        /// Decodes the address and count from the reply itself, so the stage receiving them steps
        /// by what the controller reports, not by what was requested.
        /// </summary>
        public void ReadFramCallback(byte[] inputReportBuffer)
        {

            uint address = BitConverter.ToUInt32(inputReportBuffer, 2);
            ushort count = BitConverter.ToUInt16(inputReportBuffer, 6);
            ushort index = 8;
            // A reply carries the address at bytes 2..5 and the count at 6..7, with data from byte
            // 8. A count above 56 would run past the 64-byte report and throw.
            byte[] readBuffer = new byte[count];
            Array.Copy(inputReportBuffer, index, readBuffer, 0, count);
            // With no FRAM chain active, the reply is decoded and then discarded.
            if (FramReadFunction != null)
            {
                FramReadFunction(address, count, readBuffer);
            }
        }


        // USB Write Fram has no reply, but you can set a flag in the next USB packet to receive a reply
        public bool WriteFram(uint Address, ushort NumberOfBytes, byte[] byteArray)
        {
            byte[] requestBuffer = this.BuildUsbRequest(UsbCommand.WriteFram);
            int byteCount = 2;
            bool retVal = false;

            if (requestBuffer != null)
            {
                byte[] addBytes = BitConverter.GetBytes(Address);
                byte[] lenBytes = BitConverter.GetBytes(NumberOfBytes);

                addBytes.CopyTo(requestBuffer, byteCount);
                byteCount = byteCount + addBytes.Length;
                lenBytes.CopyTo(requestBuffer, byteCount);
                byteCount = byteCount + lenBytes.Length;
                // The data length must match NumberOfBytes exactly, or nothing is sent.
                if (byteArray.Length != NumberOfBytes)
                {
                    return retVal;
                }
                Array.Copy(byteArray, 0, requestBuffer, byteCount, byteArray.Length);
                this.SendUsbReport(requestBuffer);
                retVal = true;
            }
            return retVal;
        }

        /// <summary>
        /// Forwards the acknowledged address and count to FramWriteFunction when one is set, and
        /// otherwise does nothing.
        /// </summary>
        public void WriteFramCallback(byte[] inputReportBuffer)
        {
            uint address = BitConverter.ToUInt32(inputReportBuffer, 2);
            ushort count = BitConverter.ToUInt16(inputReportBuffer, 6);
            if (FramWriteFunction != null)
            {
                FramWriteFunction(address, count);
            }
        }

        //USB Read Flash has max of 52 byte reply---------------------------------
        bool ReadFlash(uint Address, ushort NumberOfBytes)
        {
            byte[] requestBuffer = this.BuildUsbRequest(UsbCommand.ReadFlash);
            int byteCount = 2;
            bool retVal = false;

            if (requestBuffer != null)
            {
                byte[] addBytes = BitConverter.GetBytes(Address);
                byte[] lenBytes = BitConverter.GetBytes(NumberOfBytes);

                addBytes.CopyTo(requestBuffer, byteCount);
                byteCount = byteCount + addBytes.Length;
                lenBytes.CopyTo(requestBuffer, byteCount);

                this.SendUsbReport(requestBuffer);
                retVal = true;
            }
            return retVal;
        }

        /// <summary>
        /// Feeds every flash-read stage: the image name, the setup read and its checksum, the data
        /// log setup read and its checksum, and the firmware version and image reads. Which one
        /// runs depends only on which stage FlashReadFunction holds when the reply arrives.
        /// </summary>
        void ReadFlashCallback(byte[] inputReportBuffer)
        {
 
            uint address = BitConverter.ToUInt32(inputReportBuffer, 2);
            ushort count = BitConverter.ToUInt16(inputReportBuffer, 6);
            ushort index = 8;
            byte[] readBuffer = new byte[count];
            Array.Copy(inputReportBuffer, index, readBuffer, 0, count);
            if (FlashReadFunction != null)
            {
                FlashReadFunction(address, count, readBuffer);
            }
        }

        // USB Erase Flash Page------------------------------------
        private bool EraseFlash(uint Address)
        {
            byte[] requestBuffer = this.BuildUsbRequest(UsbCommand.EraseFlashPage);
            int byteCount = 2;
            bool retVal = false;

            if (requestBuffer != null)
            {
                byte[] addBytes = BitConverter.GetBytes(Address);
                addBytes.CopyTo(requestBuffer, byteCount);
                this.SendUsbReport(requestBuffer);
                retVal = true;
            }
            return retVal;
        }

        void EraseFlashCallback(byte[] inputReportBuffer)
        {
            uint address = BitConverter.ToUInt32(inputReportBuffer, 2);

            if (FlashEraseFunction != null)
            {
                FlashEraseFunction(address);
            }
        }

        // USB Write Flash max 52 bytes---------------------------------
        bool WriteFlash(uint Address, ushort NumberOfBytes, byte[] byteArray)
        {
            byte[] requestBuffer = this.BuildUsbRequest(UsbCommand.WriteFlash);
            int byteCount = 2;
            bool retVal = false;

            if (requestBuffer != null)
            {
                byte[] addBytes = BitConverter.GetBytes(Address);
                byte[] lenBytes = BitConverter.GetBytes(NumberOfBytes);

                addBytes.CopyTo(requestBuffer, byteCount);
                byteCount = byteCount + addBytes.Length;
                lenBytes.CopyTo(requestBuffer, byteCount);
                // Data always starts at byte 8, after the address and the count; at most 56 bytes
                // fit, and MAX_BYTE_COUNT of 52 stays within that.
                Array.Copy(byteArray, 0, requestBuffer, 8, byteArray.Length);
                this.SendUsbReport(requestBuffer);
                retVal = true;
            }
            return retVal;
        }

        void WriteFlashCallback(byte[] inputReportBuffer)
        {
            uint address = BitConverter.ToUInt32(inputReportBuffer, 2);
            ushort count = BitConverter.ToUInt16(inputReportBuffer, 6);

            if (FlashWriteFunction != null)
            {
                FlashWriteFunction(address, count);
            }
        }

        //Get Operating Mode ============================
        public void GetOperatingMode()
        {
            try
            {
                byte[] requestBuffer = this.BuildUsbRequest(UsbCommand.GetMode);
                if (requestBuffer != null)
                {
                    this.SendUsbReport(requestBuffer);
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.ToString());
            }
        }

        /// <summary>
        /// Stores the mode before raising the event, so handlers and later code see the same value.
        /// </summary>
        void GetOperatingModeCallback(byte[] inputReportBuffer)
        {
            try
            {
                this.operatingMode = (UsbMode)BitConverter.ToUInt16(inputReportBuffer, 2);
                this.SendOperatingModeArrivedEvent(new OperatingModeArgs(this.operatingMode));
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.ToString());
            }
        }

        public void GetVersion()
        {
            try
            {
                byte[] requestBuffer = this.BuildUsbRequest(UsbCommand.GetVersion);
                if (requestBuffer != null)
                {
                    this.SendUsbReport(requestBuffer);
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.ToString());
            }
        }

        /// <summary>
        /// The version is kept in controllerFlashImageVersion as well as sent with the event.
        /// </summary>
        void GetVersionCallback(byte[] inputReportBuffer)
        {
            try
            {
                this.controllerFlashImageVersion = BitConverter.ToUInt32(inputReportBuffer, 2);
                this.SendImageVersionArrivedEvent(new ImageVersionArgs(this.controllerFlashImageVersion));
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.ToString());
            }
        }

        // ==========================================================
        // Get Image Name
        // ==========================================================
        public void GetImagename()
        {
            try
            {
                FlashReadFunction = this.GetImagenameCallback;
                if (FlashReadFunction != null)
                {
                    // The image name sits 8 bytes after the version address, following the version
                    // and id words.
                    this.ReadFlash(imageVersionAddress + 8, 44);
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.ToString());
            }
        }

        /// <summary>
        /// Example: bytes 'A', 'B', 0 stop the loop at i = 2, so the name is "AB". If no zero is
        /// found, i ends at NumberOfBytes and the whole reply is taken. Bytes outside ASCII become
        /// '?' in the decoded string.
        /// </summary>
        private void GetImagenameCallback(uint Address, ushort NumberOfBytes, byte[] byteArray)
        {
            try
            {
                int i;
                byte letter;

                // The name ends at the first zero byte, or after NumberOfBytes if none is found.
                for (i = 0; i < NumberOfBytes; i++)
                {
                    letter = byteArray[i];
                    if (letter == 0)
                    {
                        break;
                    }
                }
                byte[] tmpArray = new byte[i];
                Array.Copy(byteArray, tmpArray, i);
                controllerFlashImageName = System.Text.Encoding.ASCII.GetString(tmpArray);

                this.SendImageNameArrivedEvent(new ImageNameArgs(this.controllerFlashImageName));

            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.ToString());
            }
        }

        // ==========================================================
        // Get Flash Setup Data
        // ==========================================================
        public void GetFlashSetupData(Boolean updateControllerFlag)
        {
            try
            {
                if (usbPort.SpecifiedDevice == null)
                {
                    MessageBox.Show("Sorry but your controller is not present. Plug it in!", "USB Error", MessageBoxButtons.OK, MessageBoxIcon.Hand);
                    return;
                }
                // Stored for GetFlashSetupDataCrcCallback, which runs several replies later and
                // decides from it how to report the result.
                updateFlag = updateControllerFlag;
                string str = "Downloading setup data from the controller.\r\nSee progress bar at bottom of window.";
                ShowInformationBox(str, 1000);

                FlashReadFunction = this.GetFlashSetupDataCallback;

                SendProgressBarPositionChangedEvent(new ProgressBarPositionArgs(0));

                if (FlashReadFunction != null)
                {
                    // The first request is always a full 52-byte chunk. Later sizes come from the
                    // reply counts and the trimming in the callback.
                    bool info = this.ReadFlash(setupData.SetupHeader.MemoryStartAddress, MAX_BYTE_COUNT);
                    if (info == false)
                    {
                        FlashReadFunction = null;
                        MessageBox.Show("FLASH read setup failed...", "USB Error...", MessageBoxButtons.OK, MessageBoxIcon.Hand);
                    }           

                 }
            }
           catch (Exception ex)
            {
                FlashWriteFunction = null;
                this.ErrorReadingSetupData();
                MessageBox.Show(ex.ToString());
            }
        }

        /// <summary>
        /// Each reply is copied to its offset in ByteTempArray. The next address is the reply
        /// address plus the reply count, and the last request is trimmed so that it ends exactly at
        /// MemoryEndAddress.
        /// </summary>
        private void GetFlashSetupDataCallback(uint Address, ushort NumberOfBytes, byte[] byteArray)
        {
            try
            {
                // An address of zero in a reply is the controller's error signal for these flash
                // operations.
                if (Address == 0)
                {
                    FlashReadFunction = null;
                    this.ErrorReadingSetupData();
                    SendProgressBarPositionChangedEvent(new ProgressBarPositionArgs(0));
                    return;
                }

                // Each read reply is placed at its offset from MemoryStartAddress in the temporary
                // array, so that ByteTempArray mirrors the setup region.
                uint array_index = Address - setupData.SetupHeader.MemoryStartAddress;
                Address = Address + NumberOfBytes;

                Array.Copy(byteArray, 0, setupData.ByteTempArray, array_index, byteArray.Length);

                // Worked example with start 0, end 120 and 52-byte chunks. The reply at 0 gives
                // next 52, and 104 < 120, so 52 more are read. The reply at 52 gives next 104, and
                // 156 >= 120, so the count becomes 16 at 104. The reply at 104 gives next 120, so
                // the count becomes 0 and the chain ends below.
                if (Address + NumberOfBytes >= setupData.SetupHeader.MemoryEndAddress)
                {
                    NumberOfBytes = (ushort)(setupData.SetupHeader.MemoryEndAddress - Address);
                    Address = setupData.SetupHeader.MemoryEndAddress - NumberOfBytes;
                }

                // The percentage is the share of the region covered so far. In the example above,
                // after the reply at 52 it is 104 / 120 * 100 = 86.67, which the int cast
                // truncates to 86.
                decimal perc = Address - setupData.SetupHeader.MemoryStartAddress;
                perc = perc / (setupData.SetupHeader.MemoryEndAddress - setupData.SetupHeader.MemoryStartAddress);
                perc = perc * 100;
                SendProgressBarPositionChangedEvent(new ProgressBarPositionArgs((int)(perc)));

                if (Address < setupData.SetupHeader.MemoryEndAddress)
                {
                    if (FlashReadFunction != null)
                    {
                        this.ReadFlash(Address, NumberOfBytes);
                    }
                }
                else
                {
                    // The region is complete. The read stage is cleared before the checksum stage
                    // installs its own callback.
                    FlashReadFunction = null;
                    SendProgressBarPositionChangedEvent(new ProgressBarPositionArgs(0));
                    this.GetFlashSetupDataCrc();
                }

            }
            catch (Exception ex)
            {
                SendProgressBarPositionChangedEvent(new ProgressBarPositionArgs(0));
                FlashReadFunction = null;
                this.ErrorReadingSetupData();
                MessageBox.Show(ex.ToString());
            }
        }

        /// <summary>
        /// Replaces the read stage with the checksum stage and reads the 2 stored checksum bytes
        /// from CheckSumAddress.
        /// </summary>
        private void GetFlashSetupDataCrc()
        {
            try
            {
                FlashReadFunction = this.GetFlashSetupDataCrcCallback;
                if (FlashReadFunction != null)
                {
                    bool info = this.ReadFlash(setupData.SetupHeader.CheckSumAddress, 2);
                    if (info == false)
                    {
                        FlashReadFunction = null;
                        MessageBox.Show("FLASH read setup crc failed...", "USB Error...", MessageBoxButtons.OK, MessageBoxIcon.Hand);
                    }           

                }

            }
            catch (Exception ex)
            {
                FlashReadFunction = null;
                MessageBox.Show(ex.ToString());
            }
        }

        /// <summary>
        /// The zero-address check matches the one in the region reads: it reports the error and
        /// leaves the rest of the method undone.
        /// </summary>
        private void GetFlashSetupDataCrcCallback(uint Address, ushort NumberOfBytes, byte[] byteArray)
        {
            try
            {
                if (Address == 0)
                {
                    this.ErrorReadingSetupData();
                    return;
                }

                // The 2-byte stored checksum is placed at offset 32764, and the CRC is computed
                // over the first SetupDataSize - 4 bytes with seed 0xFFFF. ByteTempArray must
                // therefore be at least 32766 bytes long.
                Array.Copy(byteArray, 0, setupData.ByteTempArray, 32764, byteArray.Length);
                ushort receiveCRC = BitConverter.ToUInt16(setupData.ByteTempArray, 32764);
                ushort calcCRC = crcCalc.FastCrc16(65535, setupData.ByteTempArray, (int)setupData.SetupDataSize - 4);
                if (receiveCRC == calcCRC)
                {
                    // The parsed copy is replaced only after the checksum matches, so a bad read
                    // leaves the previous setup untouched.
                    for (int i = 0; i < setupData.ByteArray.Length; i++)
                    {
                        setupData.ByteArray[i] = setupData.ByteTempArray[i];
                    }

                    if (updateFlag == false)
                    {
                        MessageBox.Show("Setup data has been retrieved from controller.", "Success...", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                    }
                    // ParseSetupData receives updateFlag, so it can tell a plain download from one
                    // made during an update.
                    setupData.ParseSetupData(setupData.ByteArray, updateFlag);
                }
                else
                {
                    // During an update, a bad setup checksum starts firmware update mode instead
                    // of reporting an error.
                    if (updateFlag == true)
                    {
                        this.EnterUpdateMode(false, "");
                    }
                    else
                    {
                        MessageBox.Show("Setup data checksum error, please Save a new Setup to controller...", "Setup Data CRC Error...", MessageBoxButtons.OK, MessageBoxIcon.Hand);
                    }
                }

                FlashReadFunction = null;
            }
            catch (Exception ex)
            {
                FlashReadFunction = null;
                SendProgressBarPositionChangedEvent(new ProgressBarPositionArgs(0));
                MessageBox.Show(ex.ToString());
            }
        }

        /// <summary>
        /// Shared error report for the setup download. Callers clear their own delegate before or
        /// after calling it.
        /// </summary>
        private void ErrorReadingSetupData()
        {
            MessageBox.Show("Error reading FLASH setup memory...", "Read Error...", MessageBoxButtons.OK, MessageBoxIcon.Hand);
            SendProgressBarPositionChangedEvent(new ProgressBarPositionArgs(0));
        }


        // ==========================================================
        // Erase Flash Setup Data
        // ==========================================================
        public void EraseFlashSetupData()
        {
            try
            {
                if (usbPort.SpecifiedDevice == null)
                {
                    MessageBox.Show("Sorry but your controller is not present. Plug it in!", "USB Error", MessageBoxButtons.OK, MessageBoxIcon.Hand);
                    return;
                }
                string str = "Uploading setup data to the controller.\r\nSee progress bar at bottom of window.";
                ShowInformationBox(str, 1000);

                this.FlashEraseFunction = this.EraseFlashSetupCallback;

                SendProgressBarPositionChangedEvent(new ProgressBarPositionArgs(0));
                if (FlashEraseFunction != null)
                {
                    bool info = this.EraseFlash(setupData.SetupHeader.MemoryStartAddress);

                    if (info == false)
                    {
                      FlashEraseFunction = null;
                        MessageBox.Show("FLASH erase failed...", "USB Error...", MessageBoxButtons.OK, MessageBoxIcon.Hand);
                    }           
                }
            }
            catch (Exception ex)
            {
                FlashEraseFunction = null;
                MessageBox.Show(ex.ToString());
            }
        }

        /// <summary>
        /// Moves on one page for each erase reply. Once the next page reaches MemoryEndAddress, the
        /// erase stage is cleared and writing starts.
        /// </summary>
        private void EraseFlashSetupCallback(uint Address)
        {
            try
            {
                if (Address == 0)
                {
                     FlashEraseFunction = null;
                    MessageBox.Show("Error Erasing Setup Data FLASH memory...", "Erase Error...", MessageBoxButtons.OK, MessageBoxIcon.Hand);
                    SendProgressBarPositionChangedEvent(new ProgressBarPositionArgs(0));

                    return;
                }

                // Erase steps by one page, so the setup region is expected to start on a page
                // boundary and be a whole number of pages.
                Address = Address + flashPageEraseSize;

                // Example with start 0, end 4096 and 2048-byte pages: the reply for page 0 gives
                // 2048, so 50% is shown and page 2048 is erased; its reply gives 4096, so 100% is
                // shown and writing begins.
                decimal perc = Address - setupData.SetupHeader.MemoryStartAddress;
                perc = perc / (setupData.SetupHeader.MemoryEndAddress - setupData.SetupHeader.MemoryStartAddress);
                perc = perc * 100;
                SendProgressBarPositionChangedEvent(new ProgressBarPositionArgs((int)(perc)));

                if (Address < setupData.SetupHeader.MemoryEndAddress)
                {
                    if (FlashEraseFunction != null)
                    {
                        this.EraseFlash(Address);
                    }
                }
                else
                {
                    FlashEraseFunction = null;
                    // Writing starts only after the last page has been erased.
                    this.WriteFlashSetupData();
                }
            }
            catch (Exception ex)
            {
                FlashEraseFunction = null;
                MessageBox.Show(ex.ToString());
                SendProgressBarPositionChangedEvent(new ProgressBarPositionArgs(0));

            }
        }


        //=======================================================
        //Write Flash Setup Data
        //=======================================================
        private void WriteFlashSetupData()
        {
            try
            {

                if (usbPort.SpecifiedDevice == null)
                {
                    MessageBox.Show("Sorry but your controller is not present. Plug it in!", "USB Error", MessageBoxButtons.OK, MessageBoxIcon.Hand);
                    return;
                }
                // Setup data is compacted into ByteArray before the first chunk is copied from it.
                setupData.CompactData(false);

                // The write stage is installed before the first request is sent, so it is in place
                // when the acknowledgement arrives.
                FlashWriteFunction = this.WriteFlashDataCallback;
                byte[] tmpByteArray = new byte[MAX_BYTE_COUNT];
                
                Array.Copy(this.setupData.ByteArray, 0, tmpByteArray, 0, tmpByteArray.Length);

                SendProgressBarPositionChangedEvent(new ProgressBarPositionArgs(0));

                if (FlashWriteFunction != null)
                {
                    bool info = this.WriteFlash(setupData.SetupHeader.MemoryStartAddress, MAX_BYTE_COUNT, tmpByteArray);
                    if (info == false)
                    {
                        FlashWriteFunction = null;
                        MessageBox.Show("FLASH write setup failed...", "USB Send Error...", MessageBoxButtons.OK, MessageBoxIcon.Hand);
                    }
                }
            }        
            catch (Exception ex)
            {
                FlashWriteFunction = null;
                SendProgressBarPositionChangedEvent(new ProgressBarPositionArgs(0));

                MessageBox.Show(ex.ToString());
            }
        }

        /// <summary>
        /// Each acknowledgement gives the address and count just written. The next chunk is taken
        /// from ByteArray at the matching offset, trimmed at MemoryEndAddress as in the read chain.
        /// </summary>
        private void WriteFlashDataCallback(uint Address, ushort NumberOfBytes)
        {
            try
            {
                uint array_index = 0;

                if (Address == 0)
                {
                    FlashWriteFunction = null;
                    SendProgressBarPositionChangedEvent(new ProgressBarPositionArgs(0));

                    MessageBox.Show("Error Writing FLASH Default User memory...", "Write Error...", MessageBoxButtons.OK, MessageBoxIcon.Hand);
                    return;
                }

                // A reply that names MemoryEndAddress itself ends the chain quietly, with no
                // checksum check.
                if (Address == setupData.SetupHeader.MemoryEndAddress)
                {
                    FlashWriteFunction = null;
                    SendProgressBarPositionChangedEvent(new ProgressBarPositionArgs(0));

                    return;
                }

                // The same stepping rule as the firmware write: the next chunk follows the one
                // just acknowledged.
                array_index = Address - setupData.SetupHeader.MemoryStartAddress + NumberOfBytes;
                Address = Address + NumberOfBytes;

                // last packet of info stops send by changing the presend value
                if (Address + NumberOfBytes >= setupData.SetupHeader.MemoryEndAddress)
                {
                    NumberOfBytes = (ushort)(setupData.SetupHeader.MemoryEndAddress - Address);
                    Address = setupData.SetupHeader.MemoryEndAddress - NumberOfBytes;
                }

                decimal perc = Address - setupData.SetupHeader.MemoryStartAddress;
                perc = perc / (setupData.SetupHeader.MemoryEndAddress - setupData.SetupHeader.MemoryStartAddress);
                perc = perc * 100;
                SendProgressBarPositionChangedEvent(new ProgressBarPositionArgs((int)(perc)));

                if (Address < setupData.SetupHeader.MemoryEndAddress)
                {
                    // The chunk buffer takes the trimmed count, so the last request carries only
                    // the bytes that remain. For example, with start 0 and end 120, the chunk
                    // after the one written at 52 holds bytes 104..119.
                    byte[] tmpByteArray = new byte[NumberOfBytes];
                    Array.Copy(setupData.ByteArray, array_index, tmpByteArray, 0, tmpByteArray.Length);

                    if (FlashWriteFunction != null)
                    {
                        this.WriteFlash(Address, NumberOfBytes, tmpByteArray);
                    }
                }
                else
                {
                    FlashWriteFunction = null;
                    SendProgressBarPositionChangedEvent(new ProgressBarPositionArgs(0));

                    // Only after the final acknowledgement is the controller asked for the
                    // checksum of what it stored.
                    this.CheckNewSetupData();
                }
            }
            catch (Exception ex)
            {
                FlashWriteFunction = null;
                SendProgressBarPositionChangedEvent(new ProgressBarPositionArgs(0));
                MessageBox.Show(ex.ToString());
            }
        }

        /// <summary>
        /// The CheckData request carries no arguments. Its reply reaches CheckDataCallback through
        /// AccessUsbReport, not through a delegate field.
        /// </summary>
        private void CheckNewSetupData()
        {
            try
            {
                byte[] requestBuffer = this.BuildUsbRequest(UsbCommand.CheckData);
                if (requestBuffer != null)
                {
                    this.SendUsbReport(requestBuffer);
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.ToString());
            }
        }

        /// <summary>
        /// The controller's checksum is the 16-bit value in reply bytes 2..3.
        /// </summary>
        private void CheckDataCallback(byte[] inputReportBuffer)
        {
            try
            {
                ushort inputCRC = BitConverter.ToUInt16(inputReportBuffer, 2);
                // The controller returns its own checksum of the stored setup, and the write is
                // accepted only if it equals the locally computed one.
                ushort calcCRC = setupData.CalcChecksum();
                if (inputCRC != calcCRC)
                {
                    MessageBox.Show("Error saving user data, Checksum failed...", "User Data CRC Error...", MessageBoxButtons.OK, MessageBoxIcon.Hand);
                }
                else
                {
                    MessageBox.Show("Setup data has been written to controller.", "Success...", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);

                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.ToString());
            }
        }


   
        /// <summary>
        /// Starts the data log chain: FRAM reads over the log region into ByteTempArrayDataLog, a
        /// copy into ByteArrayDataLog and a validity check, then a flash read of the setup and its
        /// checksum. The chain ends with the log parsed and saved to a file.
        /// </summary>
        public void GetDataLogFromController()
        {
            try
            {
                if (usbPort.SpecifiedDevice == null)
                {
                    MessageBox.Show("Sorry but your controller is not present. Plug it in!", "USB Error", MessageBoxButtons.OK, MessageBoxIcon.Hand);
                    return;
                }
                // A FRAM read callback that is still set means another transfer is running, so a
                // second download is refused.
                if (FramReadFunction != null)
                {
                    MessageBox.Show("Error - FRAM memory access denied...", "Access Error...", MessageBoxButtons.OK, MessageBoxIcon.Hand);
                    return;
                }

                dataLog.CheckForDataLogSave(); // check first to see if data has been changed, but not saved to file

                string str = "Downloading data log from the controller.\r\nSee progress bar at bottom of window.";
                ShowInformationBox(str, 1000);

                FramReadFunction = this.GetDataLogCallback;

                SendProgressBarPositionChangedEvent(new ProgressBarPositionArgs(0));

                if (FramReadFunction != null)
                {
                    // The first request is a full 52-byte chunk from the log's MemoryStartAddress.
                    // The callback trims later requests so that they end at MemoryEndAddress.
                    bool info = this.ReadFram(dataLog.DataLogHeader.MemoryStartAddress, MAX_BYTE_COUNT);
                    if (info == false)
                    {
                        FramReadFunction = null;
                        MessageBox.Show("FRAM read data log failed...", "USB Error...", MessageBoxButtons.OK, MessageBoxIcon.Hand);
                        return;
                    }           
                }
            }
            catch (Exception ex)
            {
                FramReadFunction = null;
                SendProgressBarPositionChangedEvent(new ProgressBarPositionArgs(0));
                MessageBox.Show(ex.ToString());
            }
        }

        /// <summary>
        /// Same stepping and trimming as the flash setup read, applied to the log region in FRAM
        /// and writing into ByteTempArrayDataLog at offset address - MemoryStartAddress.
        /// </summary>
        private void GetDataLogCallback(uint Address, ushort NumberOfBytes, byte[] byteArray)
        {
            try
            {
                // For FRAM the error signal is an address of all ones rather than zero.
                if (Address == unchecked((uint)-1))
                {
                    throw new ArgumentException("Error reading FRAM memory...", "GetDataLogCallback");
                }

                uint array_index = Address - dataLog.DataLogHeader.MemoryStartAddress;
                Address = Address + NumberOfBytes;
                Array.Copy(byteArray, 0, dataLog.ByteTempArrayDataLog, array_index, byteArray.Length);

                if (Address + NumberOfBytes >= dataLog.DataLogHeader.MemoryEndAddress)
                {
                    NumberOfBytes = (ushort)(dataLog.DataLogHeader.MemoryEndAddress - Address);
                    Address = dataLog.DataLogHeader.MemoryEndAddress - NumberOfBytes;
                }

                // Progress is measured from address zero, not from MemoryStartAddress as the flash
                // transfers are.
                decimal perc = Address;
                // Example: with MemoryEndAddress 1000 and a next address of 520, this shows 52%.
                // With a nonzero start address, the bar never starts from 0% on this scale.
                perc = perc / (dataLog.DataLogHeader.MemoryEndAddress);
                perc = perc * 100;
                SendProgressBarPositionChangedEvent(new ProgressBarPositionArgs((int)(perc)));

                if (Address < dataLog.DataLogHeader.MemoryEndAddress)
                {
                    if (FramReadFunction != null)
                    {
                        this.ReadFram(Address, NumberOfBytes);
                    }
                }
                else
                {
                    FramReadFunction = null;
                    SendProgressBarPositionChangedEvent(new ProgressBarPositionArgs(0));

                    // Copies the whole temporary log, so ByteArrayDataLog must be at least as long
                    // as ByteTempArrayDataLog.
                    for (int i = 0; i < dataLog.ByteTempArrayDataLog.Length; i++)
                    {
                        dataLog.ByteArrayDataLog[i] = dataLog.ByteTempArrayDataLog[i];
                    }

                    // The setup is fetched only when the log itself is valid.
                    if (dataLog.GetDataValid() == false)
                    {
                        MessageBox.Show("Data Log information is NOT valid, no valid data present.", "Data Log Error...", MessageBoxButtons.OK, MessageBoxIcon.Hand);
                        return;
                    }
                    this.GetFlashSetupDataLog();

                }
            }
            catch (Exception ex)
            {
                FramReadFunction = null;
                SendProgressBarPositionChangedEvent(new ProgressBarPositionArgs(0));
                MessageBox.Show(ex.ToString());
                return;
            }
        }


        /// <summary>
        /// Reads the setup region with its own stages, which end in a comparison with the log
        /// instead of a parse. updateFlag is not touched here.
        /// </summary>
        private void GetFlashSetupDataLog()
        {
            if (usbPort.SpecifiedDevice == null)
            {
                MessageBox.Show("Sorry but your controller is not present. Plug it in!", "USB Error", MessageBoxButtons.OK, MessageBoxIcon.Hand);
                return;
            }
            try
            {
                FlashReadFunction = this.GetFlashSetupDataLogCallback;

                SendProgressBarPositionChangedEvent(new ProgressBarPositionArgs(0));

                if (FlashReadFunction != null)
                {
                    bool info = this.ReadFlash(setupData.SetupHeader.MemoryStartAddress, MAX_BYTE_COUNT);
                    if (info == false)
                    {
                        FlashReadFunction = null;
                        MessageBox.Show("FLASH read setup data log failed...", "USB Send Error...", MessageBoxButtons.OK, MessageBoxIcon.Hand);
                    }           
                }

            }
            catch (Exception ex)
            {
                FlashWriteFunction = null;
                this.ErrorReadingSetupDataLog();
                MessageBox.Show(ex.ToString());
            }
        }

        /// <summary>
        /// The region is gathered into setupData.ByteTempArray only, so the setup already parsed in
        /// ByteArray is left as it is.
        /// </summary>
        private void GetFlashSetupDataLogCallback(uint Address, ushort NumberOfBytes, byte[] byteArray)
        {
            try
            {
                if (Address == 0)
                {
                    FlashReadFunction = null;
                    this.ErrorReadingSetupDataLog();
                    return;
                }

                uint array_index = Address - setupData.SetupHeader.MemoryStartAddress;
                Address = Address + NumberOfBytes;

                Array.Copy(byteArray, 0, setupData.ByteTempArray, array_index, byteArray.Length);

                if (Address + NumberOfBytes >= setupData.SetupHeader.MemoryEndAddress)
                {
                    NumberOfBytes = (ushort)(setupData.SetupHeader.MemoryEndAddress - Address);
                    Address = setupData.SetupHeader.MemoryEndAddress - NumberOfBytes;
                }

                decimal perc = Address - setupData.SetupHeader.MemoryStartAddress;
                perc = perc / (setupData.SetupHeader.MemoryEndAddress - setupData.SetupHeader.MemoryStartAddress);
                perc = perc * 100;
                SendProgressBarPositionChangedEvent(new ProgressBarPositionArgs((int)(perc)));

                if (Address < setupData.SetupHeader.MemoryEndAddress)
                {
                    if (FlashReadFunction != null)
                    {
                        this.ReadFlash(Address, NumberOfBytes);
                    }
                }
                else
                {
                    FlashReadFunction = null;
                    SendProgressBarPositionChangedEvent(new ProgressBarPositionArgs(0));

                    this.GetFlashSetupDataLogCrc();
                }
            }
            catch (Exception ex)
            {
                SendProgressBarPositionChangedEvent(new ProgressBarPositionArgs(0));
                FlashReadFunction = null;
                this.ErrorReadingSetupDataLog();
                MessageBox.Show(ex.ToString());
                return;
            }
        }

        /// <summary>
        /// Installs the data log checksum stage in place of the read stage, then reads the 2 stored
        /// checksum bytes.
        /// </summary>
        private void GetFlashSetupDataLogCrc()
        {
            try
            {
                FlashReadFunction = this.GetFlashSetupDataLogCrcCallback;
                if (FlashReadFunction != null)
                {
                    bool info = this.ReadFlash(setupData.SetupHeader.CheckSumAddress, 2);
                    if (info == false)
                    {
                        FlashReadFunction = null;
                        MessageBox.Show("FLASH read setup crc data log failed...", "USB Error...", MessageBoxButtons.OK, MessageBoxIcon.Hand);
                    } 
                }
            }
            catch (Exception ex)
            {
                FlashReadFunction = null;
                MessageBox.Show(ex.ToString());
                return;
            }
        }


        /// <summary>
        /// Checks the stored setup checksum against a CRC computed over the downloaded setup and
        /// against the setup checksum recorded in the log.
        /// </summary>
        private void GetFlashSetupDataLogCrcCallback(uint Address, ushort NumberOfBytes, byte[] byteArray)
        {
             try
            {
               if (Address == 0)
                {
                    this.ErrorReadingSetupDataLog();
                    return;
                }

                Array.Copy(byteArray, 0, setupData.ByteTempArray, 32764, byteArray.Length);
                ushort receiveCRC = BitConverter.ToUInt16(setupData.ByteTempArray, 32764);
                ushort calcCRC = crcCalc.FastCrc16(65535, setupData.ByteTempArray, (int)setupData.SetupDataSize - 4);
                Boolean setupIsGood = false;
                if (receiveCRC == calcCRC)
                {
                    setupIsGood = true;
                }    
                 ushort logCRC = dataLog.GetSetupCrcFromDataLog();
                // The setup is attached to the log only when its own CRC is good and also equals
                // the setup CRC recorded in the log. The log is parsed and saved in either case.
                if ((receiveCRC == logCRC) && (setupIsGood != false))
                {
                    // Copies all of ByteTempArray, checksum slot included, so
                    // dataLog.ByteArraySetup must be at least as long.
                    for (int i = 0; i < setupData.ByteTempArray.Length; i++)
                    {
                        dataLog.ByteArraySetup[i] = setupData.ByteTempArray[i];
                    }
                    string str = "The current setup saved in the controller matches the\r\n" +
                                "setup used when the Data Log was created.\r\n\r\n" +
                                "Setup data has been saved with the Data Log.";

                    MessageBox.Show(str, "Success...", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                }
                else
                {
                    MessageBox.Show("Setup data will NOT be saved with Data Log.","Setup Data CRC mis-match...", MessageBoxButtons.OK, MessageBoxIcon.Hand);
                }
                dataLog.ParseDataLog(dataLog.ByteArrayDataLog);
                dataLog.SaveDataLogFileAs(true);

            }
            finally
            {
                // The callback is cleared even if an exception escapes, so a later download is not
                // locked out.
                FlashReadFunction = null;
            }
        }

        /// <summary>
        /// Error report for the setup read inside the data log chain. Like ErrorReadingSetupData,
        /// it shows a box and resets the progress bar without clearing any delegate.
        /// </summary>
        private void ErrorReadingSetupDataLog()
        {
            MessageBox.Show("Error Data Log - error reading FLASH setup memory...", "Read Error...", MessageBoxButtons.OK, MessageBoxIcon.Hand);
            SendProgressBarPositionChangedEvent(new ProgressBarPositionArgs(0));
        }




        // ==========================================================
        // Update Controller Code Image
        // ==========================================================
        public void EnterUpdateMode(Boolean autoUpdate, string filename)
        {
            try
            {
                byte[] requestBuffer = this.BuildUsbRequest(UsbCommand.EnterUpdateMode);
                if (requestBuffer != null)
                {
                    this.autoUpdateFlag = autoUpdate;
                    firmwareFile = filename;
                    this.SendUsbReport(requestBuffer);
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.ToString());
            }

        }

        /// <summary>
        /// Starts the firmware chain: read the version block, optionally back up the current image
        /// to a file, load and check the new image, erase the range page by page, write it in
        /// 52-byte chunks, and finally reset the controller.
        /// </summary>
        public void UpdateFirmware(uint imageId, uint startAddress, uint endAddress, string pathBackup, string fileExt)
        {
            firmwareImageId = imageId;
            firmwareStartAddress = startAddress;
            firmwareEndAddress = endAddress;
            pathFirmwareBackup = pathBackup;
            imageFileExstension = fileExt;
            // Buffer layout: StringId, then the start and end addresses as 4 bytes each, then from
            // byte 28 the version, from 32 the id, and from 36 the name; the image follows at byte
            // 80. The StringId must therefore be 20 bytes or fewer so that it does not overlap
            // byte 28.
            byteArrayFirmwareImage = new byte[endAddress - startAddress + FIRMWARE_HEADER_SIZE];
            int arrayIndex = 0;

            // StringId is copied at its full length, and each address follows it as 4 bytes. With
            // a 20-byte StringId, the addresses fill bytes 20..27, which ends just before the
            // version at 28.
            Array.Copy(setupData.SetupHeader.StringId, 0, byteArrayFirmwareImage, arrayIndex, setupData.SetupHeader.StringId.Length);
            arrayIndex += setupData.SetupHeader.StringId.Length;
            byte[] addBytes = BitConverter.GetBytes(startAddress);
            Array.Copy(addBytes, 0, byteArrayFirmwareImage, arrayIndex, addBytes.Length);
            arrayIndex += addBytes.Length;
            addBytes = BitConverter.GetBytes(endAddress);
            Array.Copy(addBytes, 0, byteArrayFirmwareImage, arrayIndex, addBytes.Length);
            arrayIndex += addBytes.Length;
            // A new status form is shown for each update. The chain's callbacks update it and
            // close it on error or at the end of the write.
            formStatus = new FormUpdateStatus();
            formStatus.SetProgressBar(0);
            formStatus.SetLabelText("Read Address:");
            formStatus.SetTextBox("0x00000000");
            formStatus.Show();
            this.GetFirmwareImage();
        }


        /// <summary>
        /// Reads MAX_BYTE_COUNT bytes from the version block, enough for the version, the id and up
        /// to 44 name bytes.
        /// </summary>
        private void GetFirmwareImage()
        {
            try
            {
                FlashReadFunction = this.GetFlashVersionCallback;
                formStatus.Text = "Reading FLASH Data from controller";
                if (FlashReadFunction != null)
                {
                    this.ReadFlash(imageVersionAddress, MAX_BYTE_COUNT);
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.ToString());
            }
        }

        /// <summary>
        /// Fills header bytes 28..79 from the controller's version block. It then takes one of
        /// three paths: a backup read, going straight to erase, or abort.
        /// </summary>
        private void GetFlashVersionCallback(uint Address, ushort NumberOfBytes, byte[] byteArray)
        {
            try
            {
                // A reply for any other address means the version read failed, so the update is
                // aborted.
                if (Address == imageVersionAddress)
                {
                    imageVersion = BitConverter.ToUInt32(byteArray, 0);
                    imageId = BitConverter.ToUInt32(byteArray, 4);
                    int arrayIndex = 28;
 
                    byte[] addBytes = BitConverter.GetBytes(imageVersion);
                    Array.Copy(addBytes, 0, byteArrayFirmwareImage, arrayIndex, 4);
                    arrayIndex += 4;

                    addBytes = BitConverter.GetBytes(imageId);
                    Array.Copy(addBytes, 0, byteArrayFirmwareImage, arrayIndex, 4);
                    arrayIndex += 4;

                    byte letter;
                    // The name begins at byte 8 of the version block and is copied into the header
                    // up to and including its terminating zero. Without a zero, copying stops at
                    // NumberOfBytes.
                    int loop = 8;
                    // The name goes into header bytes from 36. With a 52-byte reply there are at
                    // most 44 name bytes (8..51), and 36 + 44 = 80, so the name never runs into
                    // the image bytes. Example: 'F', 'W', 0 ends the loop at 10, writes three
                    // bytes and gives the name "FW".
                    for (; loop < NumberOfBytes; loop++)
                    {
                        letter = byteArray[loop];
                        byteArrayFirmwareImage[arrayIndex++] = letter;
                        if (letter == 0)
                        {
                            break;
                        }
                    }
                    byte[] tmpArray = new byte[loop - 8];
                    Array.Copy(byteArray, 8, tmpArray, 0, tmpArray.Length);
                    firmwareImageName = System.Text.Encoding.ASCII.GetString(tmpArray);

                    // A backup is taken only when the controller holds the same image id and no
                    // file of that name already exists; otherwise the update goes straight to
                    // erase.
                    if (this.firmwareImageId == this.imageId)
                    {
                        // The backup file is the folder, the controller's image name and the
                        // extension. For example, folder "C:\fw", name "FW" and extension "bin"
                        // give "C:\fw\FW.bin".
                        this.imageFullPath = this.pathFirmwareBackup + "\\" + firmwareImageName + "." + imageFileExstension;
                        if (!IsPathInFolder(this.pathFirmwareBackup, this.imageFullPath))
                        {
                            formStatus.Close();
                            FlashReadFunction = null;
                            MessageBox.Show("Invalid firmware image name read from controller.", "Read Error...", MessageBoxButtons.OK);
                            return;
                        }
                        if (File.Exists(imageFullPath) == false)
                        {
                            // The image read starts at firmwareStartAddress and fills the buffer
                            // after the header, reusing the read-chain stepping with
                            // firmwareEndAddress as its bound.
                            FlashReadFunction = this.GetFlashImageCallback;
                            if (FlashReadFunction != null)
                            {
                                this.ReadFlash(firmwareStartAddress, MAX_BYTE_COUNT);
                            }
                            return;
                        }
                    }

                    FlashReadFunction = null;
                    this.EraseFlashData();
                }
                else
                {
                    formStatus.Close();
                    FlashReadFunction = null;
                    MessageBox.Show("Error reading FLASH memory...", "Read Error...", MessageBoxButtons.OK);
                }
            }
            catch (Exception ex)
            {
                formStatus.Close();
                FlashReadFunction = null;
                MessageBox.Show(ex.ToString());
            }
        }

        /// <summary>
        /// Returns true only when path resolves to a location strictly inside folder; the image
        /// name is read from the controller, so a name holding ".." or a rooted path is rejected
        /// before any file is written. A trailing separator is forced so that "C:\fw" does not also
        /// match "C:\fw2\x". The comparison ignores case, as Windows paths do.
        /// </summary>
        private static bool IsPathInFolder(string folder, string path)
        {
            // Appending a separator before GetFullPath normally leaves the result ending in one.
            // The check below covers any case where it does not.
            string baseFull = Path.GetFullPath(folder + "\\");
            if (!baseFull.EndsWith(Path.DirectorySeparatorChar.ToString()))
            {
                baseFull += Path.DirectorySeparatorChar;
            }
            string full = Path.GetFullPath(path);
            // The length check rejects a path that resolves to the folder itself, which would be
            // an empty file name.
            return full.StartsWith(baseFull, StringComparison.OrdinalIgnoreCase) && full.Length > baseFull.Length;
        }

        /// <summary>
        /// Copies each image chunk into the buffer after the header and shows the next address on
        /// the status form. After the last chunk it saves the backup file, and only then moves on
        /// to erase.
        /// </summary>
        private void GetFlashImageCallback(uint Address, ushort NumberOfBytes, byte[] byteArray)
        {
            try
            {
                if (Address == 0)
                {
                    formStatus.Close();
                    FlashReadFunction = null;
                    MessageBox.Show("Error reading FLASH memory...", "Read Error...", MessageBoxButtons.OK);

                    return;
                }

                // The backup buffer holds an 80-byte header before the image bytes, so flash
                // address A lands at A - start + 80. For example, with start 0x08000000, the reply
                // for 0x08000034 goes to index 0x34 + 80 = 132.
                uint array_index = Address - firmwareStartAddress + FIRMWARE_HEADER_SIZE;
                Address = Address + NumberOfBytes;

                Array.Copy(byteArray, 0, byteArrayFirmwareImage, array_index, byteArray.Length);

                // last packet of info stops send by changing the presend value
                if (Address + NumberOfBytes >= firmwareEndAddress)
                {
                    // The last read is trimmed so that it never runs past firmwareEndAddress; the
                    // byte count is cast to ushort, so the remaining span must stay below 65536.
                    NumberOfBytes = (ushort)(firmwareEndAddress - Address);
                    Address = firmwareEndAddress - NumberOfBytes;
                }

                // The "0x0" prefix is joined to the hex digits without padding. For example,
                // 0x8000034 prints as "8000034" and shows as "0x08000034".
                string address = "0x0";
                string addressStr = address + Address.ToString("X");
                formStatus.SetTextBox(addressStr);

                // Progress is measured against the image range, not the buffer, so the header is
                // not counted. The int cast truncates, so 99.9% shows as 99.
                decimal perc = Address - firmwareStartAddress;
                perc = perc / (firmwareEndAddress - firmwareStartAddress);
                perc = perc * 100;
                formStatus.SetProgressBar((int)(perc));

                if (Address < firmwareEndAddress)
                {
                    if (FlashReadFunction != null)
                    {
                        this.ReadFlash(Address, NumberOfBytes);
                    }
                }
                else
                {
                    FlashReadFunction = null;
                    // Nothing is erased unless the backup was written.
                    if (this.SaveFlashImage())
                    {
                        this.EraseFlashData();
                    }
                }
            }
            catch (Exception ex)
            {
                formStatus.Close();
                FlashReadFunction = null;
                MessageBox.Show(ex.ToString());
            }
        }

        /// <summary>
        /// Writes the whole buffer, header included, so the file length is end - start + 80. That
        /// is the layout the loaders read back into the same buffer. FileMode.Create replaces any
        /// file of the same name.
        /// </summary>
        private bool SaveFlashImage()
        {
            try
            {
                if (Directory.Exists(pathFirmwareBackup) == false)
                {
                    Directory.CreateDirectory(pathFirmwareBackup);
                }

                this.myStream = System.IO.File.Open(imageFullPath, System.IO.FileMode.Create);
                if (myStream != null)
                {
                    BinaryWriter fileReader = new BinaryWriter(this.myStream);
                    fileReader.Write(byteArrayFirmwareImage);
                    myStream.Close();
                }
                return true;
            }
            catch (Exception ex)
            {
                // On failure the form is closed, the read stage is cleared, and false is returned,
                // so the caller does not go on to erase.
                if (myStream != null)
                {
                    myStream.Close();
                }
                formStatus.Close();
                FlashReadFunction = null;
                MessageBox.Show(ex.ToString());
                return false;
            }
        }

        private void EraseFlashData()
        {
            try
            {
                // The new image is loaded and checked before anything is erased, so a cancelled
                // dialog or a file for another image leaves the controller's firmware in place.
                if (!(this.autoUpdateFlag ? this.LoadFlashImageAutoUpdate() : this.LoadFlashImage()))
                {
                    formStatus.Close();
                    SendFirmwareUpdateFailedEvent();
                    return;
                }
                // The erase stage is installed before the first erase request, so the first reply
                // finds it.
                FlashEraseFunction = this.EraseFlashImageCallback;
                formStatus.Text = "Erasing controller firmware memory.";
                formStatus.SetLabelText("Erase Address:");

                if (FlashEraseFunction != null)
                {
                    this.EraseFlash(firmwareStartAddress);
                }
            }
            catch (Exception ex)
            {
                formStatus.Close();
                FlashEraseFunction = null;
                MessageBox.Show(ex.ToString());
            }
        }

        /// <summary>
        /// Erases one page per reply, from firmwareStartAddress up to firmwareEndAddress. For
        /// example, with 2048-byte pages, a reply for start + 2048 leads to erasing start + 4096
        /// next, unless that is already at or past the end.
        /// </summary>
        private void EraseFlashImageCallback(uint Address)
        {
            try
            {
                if (Address == 0)
                {
                    formStatus.Close();
                    FlashEraseFunction = null;
               
                    MessageBox.Show("Error Erasing FLASH memory...", "Erase Error...", MessageBoxButtons.OK);

                    return;
                }

                Address = Address + flashPageEraseSize;
                string address = "0x0";
                string addressStr = address + Address.ToString("X");
                formStatus.SetTextBox(addressStr);

                decimal perc = Address - firmwareStartAddress;
                perc = perc / (firmwareEndAddress - firmwareStartAddress);
                perc = perc * 100;
                formStatus.SetProgressBar((int)(perc));

                if (Address < firmwareEndAddress)
                {
                    if (FlashEraseFunction != null)
                    {
                        this.EraseFlash(Address);
                    }
                }
                else
                {
                    FlashEraseFunction = null;

                    // Erase has completed over the whole range; the image loaded and checked in
                    // EraseFlashData is written now.
                    this.WriteFlashFirmwareImage();
                }
            }
            catch (Exception ex)
            {
                formStatus.Close();
                FlashEraseFunction = null;
                MessageBox.Show(ex.ToString());
            }
        }
        
        /// <summary>
        /// Sends the first 52 image bytes, from buffer index 80, to firmwareStartAddress. The first
        /// chunk is never trimmed, so the range must be at least 52 bytes long.
        /// </summary>
        private void WriteFlashFirmwareImage()
        {
            try
            {
                FlashWriteFunction = this.WriteFlashImageCallback;
                formStatus.Text = "Writing controller firmware memory.";
                formStatus.SetLabelText("Write Address:");
                byte[] tmpByteArray = new byte[MAX_BYTE_COUNT];

                Array.Copy(byteArrayFirmwareImage, FIRMWARE_HEADER_SIZE, tmpByteArray, 0, tmpByteArray.Length);

                if (FlashWriteFunction != null)
                {
                    this.WriteFlash(firmwareStartAddress, MAX_BYTE_COUNT, tmpByteArray);
                }
            }
            catch (Exception ex)
            {
                formStatus.Close();
                FlashWriteFunction = null;
                MessageBox.Show(ex.ToString());
            }
        }

       

        /// <summary>
        /// Mirrors WriteFlashDataCallback over the firmware range and buffer, showing progress on
        /// the status form. It ends by closing the form and sending the reset.
        /// </summary>
        private void WriteFlashImageCallback(uint Address, ushort NumberOfBytes)
        {
            try
            {
                uint array_index = 0;

                if (Address == 0)
                {
                    formStatus.Close();
                    FlashWriteFunction = null;
                    MessageBox.Show("Error Writing FLASH memory...", "Write Error...", MessageBoxButtons.OK);
                    return;
                }

                // The reply reports the address and count just written, so the next chunk begins
                // NumberOfBytes further on, both in flash and in the buffer. For example, after 52
                // bytes at start the next chunk is buffer index 80 + 52 = 132, at flash address
                // start + 52.
                array_index = Address - firmwareStartAddress + FIRMWARE_HEADER_SIZE + NumberOfBytes;
                Address = Address + NumberOfBytes;

                // last packet of info stops send by changing the presend value
                if (Address + NumberOfBytes >= firmwareEndAddress)
                {
                    NumberOfBytes = (ushort)(firmwareEndAddress - Address);
                    Address = firmwareEndAddress - NumberOfBytes;
                }

                string address = "0x0";
                string addressStr = address + Address.ToString("X");
                formStatus.SetTextBox(addressStr);

                decimal perc = Address - firmwareStartAddress;
                perc = perc / (firmwareEndAddress - firmwareStartAddress);
                perc = perc * 100;
                formStatus.SetProgressBar((int)(perc));

                if (Address < firmwareEndAddress)
                {
                    byte[] tmpByteArray = new byte[NumberOfBytes];
                    Array.Copy(byteArrayFirmwareImage, array_index, tmpByteArray, 0, tmpByteArray.Length);

                    if (FlashWriteFunction != null)
                    {
                        this.WriteFlash(Address, NumberOfBytes, tmpByteArray);
                    }
                }
                else
                {
                    FlashWriteFunction = null;
                    formStatus.Close();
  
                    // Reset is sent only after the last chunk has been acknowledged.
                    this.ResetMcu();
                }
            }
            catch (Exception ex)
            {
                formStatus.Close();
                FlashWriteFunction = null;
                MessageBox.Show(ex.ToString());
            }
        }

        /// <summary>
        /// Lets the user pick an image file and reads it into the firmware buffer from byte 0, so
        /// the file must have the backup layout: an 80-byte header, then the image. It returns true
        /// only when the id and version checks pass.
        /// </summary>
        private bool LoadFlashImage()
        {
            try
            {
                OpenFileDialog openFileDialog1 = new OpenFileDialog();


                string path = this.pathFirmwareBackup;
                if (Directory.Exists(path) == false)
                {
                    Directory.CreateDirectory(path);
                }
                // For example, the extension "bin" gives "(*.bin)|*.bin|All files (*.*)|*.*", and
                // FilterIndex 1 selects the first pair.
                string filter = "(*." + imageFileExstension + ")|*." + imageFileExstension + "|All files (*.*)|*.*";
                openFileDialog1.InitialDirectory = path;
                openFileDialog1.Filter = filter;
                openFileDialog1.FilterIndex = 1;
                openFileDialog1.RestoreDirectory = true;
                openFileDialog1.FileName = "";


                if (openFileDialog1.ShowDialog() == DialogResult.OK)
                {
                    if ((this.myStream = openFileDialog1.OpenFile()) != null)
                    {
                        BinaryReader fileReader = new BinaryReader(this.myStream);
                        // A single Read may return fewer bytes than requested; any tail not filled
                        // keeps what the buffer held from the backup read.
                        fileReader.Read(this.byteArrayFirmwareImage, 0, this.byteArrayFirmwareImage.Length);
                        this.myStream.Close();

                        byte[] tmpArray = BitConverter.GetBytes(this.firmwareValidationCode);
                        // Validation code is stamped into the image before writing, at the
                        // position of firmwareValidationAddress in the buffer (offset by the
                        // 80-byte header). This overwrites whatever the file held at that
                        // position.
                        uint index = this.firmwareValidationAddress - this.firmwareStartAddress + FIRMWARE_HEADER_SIZE;
                        Array.Copy(tmpArray, 0, this.byteArrayFirmwareImage, index, 4);

                        tmpArray = new byte[4];
                        // Bytes 32..35 of the header hold the image id; GetFlashVersionCallback
                        // stores it there, and the file must carry the same id as the one
                        // requested in UpdateFirmware.
                        Array.Copy(byteArrayFirmwareImage, 32, tmpArray, 0, 4);
                        uint fileImageId = BitConverter.ToUInt32(tmpArray, 0);
                        if (fileImageId != this.firmwareImageId)
                        {
                            MessageBox.Show("Invalid Controller Image file.", "File Error.", MessageBoxButtons.OK);
                            return false;
                        }

                        // The version word is read at the version address's offset in the buffer,
                        // which is past the header, so it comes from the image bytes of the file
                        // after the validation stamp.
                        index = this.firmwareVersionAddress - this.firmwareStartAddress + FIRMWARE_HEADER_SIZE;
                        uint ver = BitConverter.ToUInt32(byteArrayFirmwareImage, (int)index);

                        // Files whose version word is below imageVersionMajor are refused. Only
                        // the manual path checks this; LoadFlashImageAutoUpdate does not.
                        if (ver < imageVersionMajor)
                        {
                            MessageBox.Show("The firmware file selected is an outdated version.", "Firmware File Error.", MessageBoxButtons.OK);
                            return false;
                        }

                        return true;
                    }
                }
                // Reached when the dialog is cancelled or no stream could be opened.
                // EraseFlashData then closes the form and raises the failure event without erasing
                // anything.
                return false;
            }
            catch
            {
                if (myStream != null)
                {
                    myStream.Close();
                }
                MessageBox.Show("Error Opening Firmware File", "File I/O Error", MessageBoxButtons.OK, MessageBoxIcon.Hand);
                return false;
            }
        }

        /// <summary>
        /// Loads the file named in EnterUpdateMode from the backup folder, with the same validation
        /// stamp and id check as LoadFlashImage. A missing file gives false, so EraseFlashData
        /// stops the update.
        /// </summary>
        private bool LoadFlashImageAutoUpdate()
        {
            try
            {
                string temp = pathFirmwareBackup + "\\" + firmwareFile;
                if (File.Exists(temp) == true)
                {
                    this.myStream = System.IO.File.Open(temp, System.IO.FileMode.Open);
                    BinaryReader fileReader = new BinaryReader(this.myStream);
                    fileReader.Read(this.byteArrayFirmwareImage, 0, this.byteArrayFirmwareImage.Length);
                    this.myStream.Close();

                    byte[] tmpArray = BitConverter.GetBytes(this.firmwareValidationCode);
                    uint index = this.firmwareValidationAddress - this.firmwareStartAddress + FIRMWARE_HEADER_SIZE;
                    Array.Copy(tmpArray, 0, this.byteArrayFirmwareImage, index, 4);

                    tmpArray = new byte[4];
                    Array.Copy(byteArrayFirmwareImage, 32, tmpArray, 0, 4);
                    uint fileImageId = BitConverter.ToUInt32(tmpArray, 0);
                    if (fileImageId != this.firmwareImageId)
                    {
                        MessageBox.Show("Invalid Controller Image file.", "File Error.", MessageBoxButtons.OK);
                        return false;
                    }
                    return true;
                }
                else
                {
                    MessageBox.Show("Error Opening Firmware File " + temp, "File I/O Error", MessageBoxButtons.OK, MessageBoxIcon.Hand);
                    return false;
                }
            }
            catch
            {
                if (myStream != null)
                {
                    myStream.Close();
                }
                MessageBox.Show("Error Opening Firmware File", "File I/O Error", MessageBoxButtons.OK, MessageBoxIcon.Hand);
                return false;
            }
        }

        /// <summary>
        /// Sends the reset request after the last chunk has been written. The success event is
        /// raised right after the send call, without waiting for any reply.
        /// </summary>
        private void ResetMcu()
        {
            try
            {
                byte[] requestBuffer = this.BuildUsbRequest(UsbCommand.ResetMcu);
                if (requestBuffer != null)
                {

                    this.SendUsbReport(requestBuffer);
                }
                // Success is reported even when no reset request could be built.
                SendFirmwareUpdateSuccessEvent();
            }

            catch (Exception ex)
            {
                MessageBox.Show(ex.ToString());
            }
        }

        // to tell form and setup class if the update process failed
        public delegate void onFirmwareUpdateFailed(object o, EventArgs args);
        /// <summary>
        /// Raised from EraseFlashData when the image could not be loaded or failed its checks.
        /// Failures at other stages show a message box but do not raise it.
        /// </summary>
        public event onFirmwareUpdateFailed OnFirmwareUpdateFailed;

        protected void SendFirmwareUpdateFailedEvent()
        {
            if (OnFirmwareUpdateFailed != null)
            {
                EventArgs e = new EventArgs();
                OnFirmwareUpdateFailed(this, e);
            }
        }

        // to tell form and setup class if the update successfully completed
        public delegate void onFirmwareUpdateSuccess(object o, EventArgs args);
        /// <summary>
        /// Raised only from ResetMcu, at the end of a full write.
        /// </summary>
        public event onFirmwareUpdateSuccess OnFirmwareUpdateSuccess;

        protected void SendFirmwareUpdateSuccessEvent()
        {
            if (OnFirmwareUpdateSuccess != null)
            {
                EventArgs e = new EventArgs();
                OnFirmwareUpdateSuccess(this, e);
            }
        }

        /// <summary>
        /// Shows a non-modal box with the message. The tick count is passed through to SetTime, and
        /// every caller here passes 1000.
        /// </summary>
        private void ShowInformationBox(string msg, int ticks)
        {
 
                JalbevelInformationBox informationBox = new JalbevelInformationBox();
                informationBox.StringMessage = msg;
                informationBox.SetTime(ticks);
                informationBox.Show();
           
        }

    }

}
