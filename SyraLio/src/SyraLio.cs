/*
 * Keeps a fixed-size block of setup bytes in step with a file on disk, with JalbevelSetupHeader
 * giving the block's layout and SyraLio doing the load, save and unsaved-change checks. The caller
 * supplies two delegates: the pack delegate writes the current settings into the shared byteArray,
 * and the parse delegate reads a loaded byteArray back into the settings. A CRC-16 over all but
 * the last four bytes is kept in setupDataChecksum as the value at the last save or load.
 * Recomputing it after packing and comparing it with that value tells whether the settings
 * changed. Loads read into byteTempArray and copy into byteArray only after the checksum, ID and
 * address checks all pass.
 */
using System;
using System.IO;
using System.Windows.Forms;
using System.Collections;
using Jalbevel_Crc;
using Jalbevel_InformationBox;

namespace SyraLio
{
	
	/// <summary>
	/// Description of JalbevelSetupHeader.
	/// </summary>
	public class JalbevelSetupHeader
	{
		/// <summary>
		/// The file layout is an ID in bytes 0-19, the start address in 20-23, the end address in
		/// 24-27, and data from 28 on.
		/// </summary>
		byte[] stringId=new byte[20];
		const int offsetStringId=0;
		const int offsetMemoryStartAddress=20;
		const int offsetMemoryEndAddress=24;
		const int offsetDataStart=28;
		
		uint memoryStartAddress;
		uint memoryEndAddress;
		uint checkSumAddress;
		
		/// <summary>
		/// The ID is encoded with the system default code page, then cut or zero-padded to exactly
		/// 20 bytes, so "ABC" becomes 3 bytes and 17 zeros. memEnd must be at least 4 and not below
		/// memStart, or the uint subtractions here and in GetSetupArraySize wrap around.
		/// </summary>
		public JalbevelSetupHeader(string id,uint memStart,uint memEnd) {
			byte[] checkId=System.Text.Encoding.Default.GetBytes(id);
			Array.Resize(ref checkId, 20);
			Array.Copy(checkId,0,this.stringId,0,20);
			this.memoryStartAddress=memStart;
			this.memoryEndAddress=memEnd;
			this.checkSumAddress=this.memoryEndAddress-4;
		}
		
		public byte[] StringId {
			get {
				return stringId;
			}
		}
		
		public int OffsetStringId {
			get { return offsetStringId; }
		}
		
		public uint MemoryStartAddress {
			get {
				return memoryStartAddress;
			}
		}
		
		public int OffsetMemoryStartAddress {
			get {
				return offsetMemoryStartAddress;
			}
		}
		
		public uint MemoryEndAddress {
			get {
				return memoryEndAddress;
			}
		}
		
		public uint CheckSumAddress {
			get {
				return checkSumAddress;
			}
		}
		
		public int OffsetMemoryEndAddress {
			get {
				return offsetMemoryEndAddress;
			}
		}
		
		public int OffsetDataStart {
			get {
				return offsetDataStart;
			}
		}
		
		/// <summary>
		/// The end address is exclusive: start 0x100 and end 0x300 give 0x200, or 512 bytes.
		/// </summary>
		public uint GetSetupArraySize() {
			return (memoryEndAddress-memoryStartAddress);
		}
		
	}
	/// <summary>
	/// Full Setup Class
	/// </summary>
	public class SyraLio
	{
		JalbevelSetupHeader setupHeader;
		
		/// <summary>
		/// Stays empty until a save or load succeeds; File.Exists on an empty path is false, so
		/// SaveUserSetupToFile then falls back to the dialog.
		/// </summary>
		string stringFullPath="";
		string stringFilename;
		string stringFilenameExstension;
		string pathSetupData;
		
		Stream myStream;
		/// <summary>
		/// byteArray is the live block filled by the pack delegate and handed to the parse
		/// delegate; byteTempArray receives file contents, so a rejected file never reaches
		/// byteArray.
		/// </summary>
		byte[] byteArray;
		byte[] byteTempArray;
		uint setupDataSize;
		uint checksumAddress;
		
		/// <summary>
		/// CRC of byteArray at the last save, load or InitializeChecksum call; a freshly computed
		/// CRC that differs from it counts as unsaved changes.
		/// </summary>
		ushort setupDataChecksum;
		/// <summary>
		/// Set by a load or by the first save attempt; only then does SaveUserSetupToFile write
		/// straight to stringFullPath.
		/// </summary>
		bool fileFirstSave;
		JalbevelCrc crcCalc=new JalbevelCrc();
		
		/// <summary>
		/// Pack delegate: every call in this class passes byteArray, which is SetupDataSize bytes
		/// long, and expects the current settings written into it.
		/// </summary>
		public delegate void compactSetupDataDelegate(byte[] arr);
		compactSetupDataDelegate compactSetupData;
		/// <summary>
		/// Parse delegate: every call in this class passes byteArray after a successful load, with
		/// updateFlag false.
		/// </summary>
		public delegate void parseSetupDataDelegate(byte[] arr,bool updateFlag);
		parseSetupDataDelegate parseSetupData;
		
		public class FilenameChangeArgs : EventArgs {
			private string fileName;
			public FilenameChangeArgs(string s) {
				fileName=s;
			}
			
			public string Filename
			{
				get {return fileName;}
				
			}
		}
		
		public delegate void onFilenameChanged(Object o,FilenameChangeArgs args);
		
		public event onFilenameChanged OnFilenameChanged;
		
		/// <summary>
		/// Raises the event with this object as sender, and only when a handler is attached.
		/// </summary>
		protected void FilenameChanged(FilenameChangeArgs e) {
			if (OnFilenameChanged != null)
				OnFilenameChanged(this,e);
		}
		
		
		/// <summary>
		/// Both buffers are sized from the header, e.g. 512 bytes for start 0x100 and end 0x300.
		/// The baseline checksum starts at 0, so call InitializeChecksum or CompactData(true) once
		/// settings are packed to set a real baseline.
		/// </summary>
		public SyraLio(JalbevelSetupHeader header,string path,string fileExstension,compactSetupDataDelegate csd,parseSetupDataDelegate psd)
		{
			this.setupHeader=header;
			this.pathSetupData=path;
			this.stringFilenameExstension=fileExstension;
			this.stringFilename="Untitled."+stringFilenameExstension;
			this.setupDataSize=setupHeader.MemoryEndAddress-setupHeader.MemoryStartAddress;
			this.checksumAddress=setupHeader.MemoryEndAddress-4;
			this.setupDataChecksum=0;
			byteArray=new byte[setupDataSize];
			byteTempArray=new byte[setupDataSize];
			this.compactSetupData=csd;
			this.parseSetupData=psd;
		}
		
		public string Filename
		{
			get {return stringFilename;}
			
		}
		
		public string FileFullpath
		{
			get {return stringFullPath;}
			set {stringFullPath=value;}
			
		}
		
		public ushort Checksum
		{
			get {return setupDataChecksum;}
			
		}
		
		public byte[] ByteArray
		{
			get {return byteArray;}
			
		}
		
		public byte[] ByteTempArray
		{
			get {return byteTempArray;}
			
		}
		
		public JalbevelSetupHeader SetupHeader
		{
			get {
				return setupHeader;
			}
		}
		
		public uint SetupDataSize
		{
			get {
				return setupDataSize;
			}
			
		}
		
		public compactSetupDataDelegate CompactSetupData
		{
			get {
				return compactSetupData;
			}
			
		}
		
		public parseSetupDataDelegate ParseSetupData
		{
			get {
				return parseSetupData;
			}
			
		}
		
		/// <summary>
		/// With calcChecksum true, the packed result also becomes the saved baseline, so change
		/// checks report nothing until the settings differ again.
		/// </summary>
		public void CompactData(bool calcChecksum)
		{
			compactSetupData(this.byteArray);
			if (calcChecksum) {
				setupDataChecksum = CalcChecksum();
			}
		}
		
		
		/// <summary>
		/// For a 512-byte block the CRC, seeded with 0xffff, covers bytes 0-507.
		/// </summary>
		public ushort CalcChecksum() {
			// do not include the checksum at the end of the file in the checksum - wouldnt work!
			return crcCalc.FastCrc16(0xffff,byteArray,(int)setupDataSize-4);
		}
		
		public void InitializeChecksum() {
			this.setupDataChecksum=CalcChecksum();
		}
		
	
		public void SaveUserSetupToFile() {
			try
			{
				// if file exists and not first save - just overwrite it!
				if (File.Exists(this.stringFullPath) && this.fileFirstSave) {
					// FileMode.Open writes from the start of the existing file without a dialog;
					// the pack runs first so the newest settings go to disk.
					myStream=File.Open(this.stringFullPath, FileMode.Open);
					compactSetupData(this.byteArray);
					BinaryWriter myWriter= new BinaryWriter(myStream);
					myWriter.Write(this.byteArray);
					myStream.Close();
					// The saved checksum is taken only once the write has gone through.
					setupDataChecksum = CalcChecksum();
					ShowInformationBox("Setup file has been saved to disk.",1000);
				}
				else
				{	// First time save - show file dialogue!
					// Set before the dialog. If the user cancels while stringFullPath is still
					// empty, the next save shows the dialog again.
					fileFirstSave=true;
					SaveUserSetupFileAs();
				}
				
			}
			catch
			{
				if (myStream != null)
					myStream.Close();
				
				// Any exception, including one thrown by the pack delegate, ends up here. The
				// in-memory checksum is left as it was, so the changes still count as unsaved.
				MessageBox.Show("Error Saving File","File I/O Error",MessageBoxButtons.OK,MessageBoxIcon.Error);
			}
			
		}
		
	
		
		
		/// <summary>
		/// show file dialogue for file files
		/// </summary>
		public void SaveUserSetupFileAs() {
			
			try {
				SaveFileDialog saveDialog= new SaveFileDialog();
				string userPathFile=pathSetupData;
				
				// The folder is created first so InitialDirectory points at a folder that exists.
				if (!(Directory.Exists(userPathFile))) {
					Directory.CreateDirectory(userPathFile);
				}
				
				// Generate file filters
				string filter="("+"*."+stringFilenameExstension+")|*."+stringFilenameExstension+"|All files (*.*)|*.*";
				
				// With extension "cfg" the filter reads "(*.cfg)|*.cfg|All files (*.*)|*.*", and
				// FilterIndex 1 selects the first pair.
				saveDialog.InitialDirectory=userPathFile;
				saveDialog.Filter = filter;
				saveDialog.FilterIndex = 1 ;
				saveDialog.RestoreDirectory = true;
				saveDialog.FileName=stringFilename;
				saveDialog.AddExtension=true;
				saveDialog.DefaultExt=stringFilenameExstension;
				
				// Cancel skips the write, leaving the path, name and baseline checksum as they
				// were.
				if(saveDialog.ShowDialog() == DialogResult.OK)
				{
					if( (myStream = saveDialog.OpenFile()) != null)
					{
						compactSetupData(this.byteArray);
						
						BinaryWriter myWriter= new BinaryWriter(myStream);
						myWriter.Write(this.byteArray);
						myStream.Close();
						setupDataChecksum = CalcChecksum();
						
						// The full dialog path goes to stringFullPath for later direct saves; only
						// the name part is kept in stringFilename and sent to listeners.
						stringFilename=saveDialog.FileName;
						stringFullPath=stringFilename;
						stringFilename=Path.GetFileName(stringFilename);
						
						FilenameChanged(new FilenameChangeArgs(stringFilename));
					}
				}
			}
			catch
			{
				if (myStream != null)
					myStream.Close();
				
				MessageBox.Show("Error Saving File","File I/O Error",MessageBoxButtons.OK,MessageBoxIcon.Error);
			}
		}
		
		
		
		public bool LoadSetupFromFile() {
			// Load eeprom from file - not optimal method!
			try
			{
				// First - check if data needs to be saved
				compactSetupData(this.byteArray);
				// Same unsaved-change check as CheckForUserDataSave; answering No, or cancelling
				// the save dialog, still goes on to the open dialog.
				ushort checksum=CalcChecksum();
				if (checksum != Checksum)
				{
					DialogResult result=MessageBox.Show("Save user Setup file?", "Settings have changed.",MessageBoxButtons.YesNo,MessageBoxIcon.Question);
					if (result  == DialogResult.Yes)
					{
						SaveUserSetupFileAs();
					}
					
				}
				
				
				// Set even if the open dialog is later cancelled, so a later save with an existing
				// path overwrites it directly.
				fileFirstSave=true;
				
				OpenFileDialog openDialog = new OpenFileDialog();
				string userPathFile=this.pathSetupData;
				
				if (!(Directory.Exists(userPathFile))) {
					Directory.CreateDirectory(userPathFile);
				}
				
				// Generate file filters
				string filter="("+"*."+stringFilenameExstension+")|*."+stringFilenameExstension+"|All files (*.*)|*.*";
				
				openDialog.InitialDirectory=userPathFile;
				openDialog.Filter = filter;
				openDialog.FilterIndex = 1 ;
				openDialog.RestoreDirectory = true;
				openDialog.FileName=stringFilename;
				
				if(openDialog.ShowDialog() == DialogResult.OK) {
					
					if( (myStream = openDialog.OpenFile()) != null) {
						
						BinaryReader myReader= new BinaryReader(myStream);
						// A single Read may return fewer bytes than asked; the buffer is cleared
						// first, so a short or empty file's missing tail reads as zeros and the
						// checks below run on what the file holds, not on the last load.
						Array.Clear(byteTempArray,0,byteTempArray.Length);
						myReader.Read(byteTempArray,0,byteTempArray.Length);
						myStream.Close();
						
						// The CRC of the file's first setupDataSize-4 bytes must equal the 16-bit
						// value stored at offset setupDataSize-4 in the machine's byte order. For
						// 512 bytes, the CRC of bytes 0-507 is compared with bytes 508-509.
						ushort fileCalculatedChecksum=crcCalc.FastCrc16(0xffff,byteTempArray,(int)setupDataSize-4);
						ushort fileChecksum=BitConverter.ToUInt16(byteTempArray,(int)(setupDataSize-4));
						
						// check checksum and file ID
						if (fileCalculatedChecksum != fileChecksum) {
							// The checks run as checksum, then ID, then addresses, and stop at the
							// first failure; each failure returns false with byteArray, the file
							// name and the baseline untouched.
							MessageBox.Show("Error Opening File, Checksum failed.","Checksum Error.",MessageBoxButtons.OK,MessageBoxIcon.Error);
							return false;
						}
						if (!(CheckFileId(byteTempArray))) {
							MessageBox.Show("Error Opening File, Controller ID Error.","Controller ID Error.",MessageBoxButtons.OK,MessageBoxIcon.Error);
							return false;
						}
						
						if (!(CheckMemoryFootprint(byteTempArray))) {
							MessageBox.Show("Error Opening File, Data memory location error.","Memory Location Error.",MessageBoxButtons.OK,MessageBoxIcon.Error);
							return false;
						}
						
						// file is ok!
						stringFilename=openDialog.FileName;
						stringFullPath=stringFilename;
						stringFilename=Path.GetFileName(stringFilename);
						
						FilenameChanged(new FilenameChangeArgs(stringFilename));
						
						// copy data to eeprom
						for (int i=0;i<byteArray.Length;i++) {
							// Only now is the live block replaced, byte for byte across the whole
							// buffer.
							byteArray[i]=byteTempArray[i];
						}
						// The file's CRC becomes the baseline, so the loaded data counts as saved.
						setupDataChecksum=fileCalculatedChecksum;
						this.parseSetupData(byteArray,false);
						
						return true;
					}
				}
				// Reached when the dialog is cancelled or OpenFile gives null; no message is
				// shown.
				return false;
				
			}
			catch
			{
				if (myStream != null)
					myStream.Close();
				
				MessageBox.Show("Error Opening Previous File","File I/O Error",MessageBoxButtons.OK,MessageBoxIcon.Error);
				return false;
			}
		}
		
		/// <summary>
		/// Runs the same checks, copy and baseline update as LoadSetupFromFile, but on a given path
		/// with no dialog and no unsaved-change prompt. A missing file returns false without a
		/// message, and fileFirstSave is not changed.
		/// </summary>
		public bool LoadPreviousSetupFromFile(string lastFile) {
			// Load eeprom from file - not optimal method!
			try
			{
				// Check if previous file exists - and load if it does!
				if (File.Exists(lastFile)) {
					// The file is opened read-only, so a file that can only be read still loads.
					myStream=File.Open(lastFile, FileMode.Open, FileAccess.Read);
					BinaryReader myReader= new BinaryReader(myStream);
					myReader.Read(byteTempArray,0,byteTempArray.Length);
					myStream.Close();
					ushort fileCalculatedChecksum=crcCalc.FastCrc16(0xffff,byteTempArray,(int)setupDataSize-4);
					ushort fileChecksum=BitConverter.ToUInt16(byteTempArray,(int)(setupDataSize-4));
					
					// check checksum and file ID
					if (fileCalculatedChecksum != fileChecksum) {
						MessageBox.Show("Error Opening Previous File, Checksum failed.","Checksum Error.",MessageBoxButtons.OK,MessageBoxIcon.Error);
						return false;
					}
					if (!(CheckFileId(byteTempArray))) {
						MessageBox.Show("Error Opening Previous File, Controller ID Error.","Controller ID Error.",MessageBoxButtons.OK,MessageBoxIcon.Error);
						return false;
					}
					if (!(CheckMemoryFootprint(byteTempArray))) {
						MessageBox.Show("Error Opening Previous File, Data memory location error.","Memory Location Error.",MessageBoxButtons.OK,MessageBoxIcon.Error);
						return false;
					}
					// file is ok!
					stringFilename=lastFile;
					stringFullPath=stringFilename;
					stringFilename=Path.GetFileName(stringFilename);
					
					FilenameChanged(new FilenameChangeArgs(stringFilename));
					
					// copy data to eeprom
					for (int i=0;i<byteArray.Length;i++) {
						byteArray[i]=byteTempArray[i];
					}
					setupDataChecksum=fileCalculatedChecksum;
					this.parseSetupData(byteArray,false);
					
					return true;
				}
				return false;
				
			}
			catch
			{
				if (myStream != null)
					myStream.Close();
				
				MessageBox.Show("Error Opening Previous File","File I/O Error",MessageBoxButtons.OK,MessageBoxIcon.Error);
				return false;
			}
			
		}
		
		
		
		/// <summary>
		/// Compares the 20 bytes at the ID offset with the header ID element by element; any
		/// difference fails, including in the zero padding.
		/// </summary>
		private bool CheckFileId(byte[] arr) {
			byte[] checkId=new byte[20];
			Array.Copy(arr,setupHeader.OffsetStringId,checkId,0,20);
			
			return StructuralComparisons.StructuralEqualityComparer.Equals(setupHeader.StringId,checkId);
		}
		
		/// <summary>
		/// Reads the start and end addresses as 32-bit values at offsets 20 and 24 in the machine's
		/// byte order. A file made for start 0x100 and end 0x300 passes only when both values equal
		/// the header's.
		/// </summary>
		private bool CheckMemoryFootprint(byte[] arr) {
			// check memory location data
			uint memoryStartAddress=BitConverter.ToUInt32(arr,setupHeader.OffsetMemoryStartAddress);
			uint memoryEndAddress=BitConverter.ToUInt32(arr,setupHeader.OffsetMemoryEndAddress);
			
			// return false if memory locations doesnt match setup header
			if ((memoryStartAddress != setupHeader.MemoryStartAddress) || (memoryEndAddress != setupHeader.MemoryEndAddress)) {
				return false;
			}
			
			// otherwise return true - file is OK
			return true;
		}
		
		/// <summary>
		/// Packs the current settings and compares their CRC with the baseline, prompting only when
		/// they differ. A Yes opens the save-as dialog rather than overwriting the current file.
		/// </summary>
		public void CheckForUserDataSave() {
			compactSetupData(this.byteArray);
			ushort checksum=CalcChecksum();
			if (checksum != Checksum)
			{
				
				DialogResult result=MessageBox.Show("Save user Setup file?", "Settings have changed.",MessageBoxButtons.YesNo,MessageBoxIcon.Question);
				if (result  == DialogResult.Yes)
				{
					
					SaveUserSetupFileAs();
				}
			}
		}
		
		/// <summary>
		/// Same pack, compare and prompt steps as CheckForUserDataSave.
		/// </summary>
		public void CheckForUserDataSaveExit() {
			compactSetupData(this.byteArray);
			ushort checksum=CalcChecksum();
			if (checksum != Checksum)
			{
				
				DialogResult result=MessageBox.Show("Save user Setup file?", "Settings have changed.",MessageBoxButtons.YesNo,MessageBoxIcon.Question);
				if (result  == DialogResult.Yes)
				{
					
					SaveUserSetupFileAs();
				}
			}
		}
		
		/// <summary>
		/// Passes msg and the ticks value to a new information box and shows it; the direct-save
		/// path passes 1000.
		/// </summary>
		private void ShowInformationBox(string msg,int ticks) {
			Jalbevel_InformationBox.JalbevelInformationBox infoBox = new Jalbevel_InformationBox.JalbevelInformationBox();
			infoBox.StringMessage=msg;
			infoBox.SetTime(ticks);
			infoBox.Show();
		}
		
		
		
	}
}
