/*
 * Checks the ValraNex data log: it reads header fields from its data-log bytes at offsets that
 * depend on the version flag, saves and reopens the setup and log as one file, and asks before
 * losing unsaved changes. Each log is built from fixed setup and log headers, the per-instance
 * temporary folder, and a callback that keeps a copy of the bytes it is handed. File dialogs and
 * message boxes are answered by Gui timers, which must be armed before the call that opens them.
 */
using System;
using System.Collections.Generic;
using System.IO;
using SyraLio;
using ValraNex;
using Xunit;

namespace MafFusion.Tests
{
    public class DataLogFileTests
    {
        readonly string folder = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString());
        /// <summary>
        /// This holds a clone of the bytes the log passes to its callback, so later changes to the
        /// log's own array do not show here.
        /// </summary>
        byte[] parsed;

        ValraNex.ValraNex NewLog(bool version2 = false)
        {
            // The two numbers given to each header differ by 0x400, which is 1024, and the saved
            // file's asserted length is 1024 + 1024.
            return new ValraNex.ValraNex(new JalbevelSetupHeader("MAF-III", 0x08010000, 0x08010400),
                new ValraNexHeader("MAF-III", 0x1000, 0x1400, version2), folder, "log", arr => parsed = (byte[])arr.Clone());
        }

        [Fact]
        public void HeaderFieldsAreReadAfterTheDataStart()
        {
            foreach (bool version2 in new[] { false, true })
            {
                ValraNex.ValraNex log = NewLog(version2);
                // In a version-2 log, the fields begin at byte 30 instead of byte 28, and the 16
                // written at bytes 0 and 1 is reported as the header size; otherwise the header
                // size reads as 0. The fields follow each other in this order: a 4-byte id, a
                // 2-byte checksum, and then three 2-byte counts.
                int at = version2 ? 30 : 28;
                BitConverter.GetBytes((short)16).CopyTo(log.ByteArrayDataLog, 0);
                BitConverter.GetBytes(0x01020304u).CopyTo(log.ByteArrayDataLog, at);
                BitConverter.GetBytes((ushort)0xBEEF).CopyTo(log.ByteArrayDataLog, at + 4);
                BitConverter.GetBytes((short)120).CopyTo(log.ByteArrayDataLog, at + 6);
                BitConverter.GetBytes((short)50).CopyTo(log.ByteArrayDataLog, at + 8);
                BitConverter.GetBytes((short)8).CopyTo(log.ByteArrayDataLog, at + 10);

                Assert.Equal(version2 ? 16 : 0, log.GetHeaderSizeInBytes());
                Assert.Equal(0x01020304u, log.GetControllerVersionId());
                Assert.Equal(0xBEEF, log.GetSetupCrcFromDataLog());
                Assert.Equal(120, log.GetDataCountFromDataLog());
                Assert.Equal(50, log.GetSampleRateFromDataLog());
                Assert.Equal(8, log.GetDataStructSizeFromDataLog());
            }
        }

        [Fact]
        public void SaveAsUnderADatedNameThenAskOnChangesAndOpenAgain()
        {
            ValraNex.ValraNex log = NewLog();
            log.ByteArraySetup[5] = 0x55;
            log.ByteArrayDataLog[40] = 0xAA;
            string proposed = null, path = Path.Combine(folder, "saved.log");
            Gui.AnswerFileDialog(name => { proposed = name; return path; });
            // The name the dialog proposes must begin with "Data ", include the current year and
            // contain no colon, a character Windows does not allow in file names.
            log.SaveDataLogFileAs(true);
            Assert.StartsWith("Data ", proposed);
            Assert.Contains(DateTime.Now.Year.ToString(), proposed);
            Assert.DoesNotContain(":", proposed);
            Assert.Equal(1024 + 1024, new FileInfo(path).Length);

            // Saved: no question; changed again: it asks.
            List<string> asked = new List<string>();
            // Right after a save there is no unsaved change, so no box is answered here. Only the
            // change to byte 41 makes the next check ask, once.
            log.CheckForDataLogSave();
            log.ByteArrayDataLog[41] = 1;
            Gui.AnswerMessageBox("No", asked);
            log.CheckForDataLogSave();
            Assert.Equal(new[] { "Data log save." }, asked);

            ValraNex.ValraNex opened = NewLog();
            Gui.AnswerFileDialog(path);
            opened.LoadDataLogFromFile();
            // The reopened log hands over the saved bytes: 0xAA at byte 40, but 0 at byte 41,
            // because that change came after the save and was declined.
            Assert.Equal(0xAA, parsed[40]);
            Assert.Equal(0, parsed[41]);
            Assert.Equal(0x55, opened.ByteArraySetup[5]);
            Assert.Equal("saved.log", opened.Filename);

            // A file shorter than the setup and log is refused, and what was open stays.
            string shortFile = Path.Combine(folder, "short.log");
            // A 100-byte file is shorter than the 2048 bytes a save writes. Loading it must show
            // one "File I/O Error" box and leave the earlier setup and file name in place.
            File.WriteAllBytes(shortFile, new byte[100]);
            List<string> errors = new List<string>();
            Gui.AnswerFileDialog(shortFile);
            Gui.AnswerMessageBox("OK", errors);
            opened.LoadDataLogFromFile();
            Assert.Equal(new[] { "File I/O Error" }, errors);
            Assert.Equal(0x55, opened.ByteArraySetup[5]);
            Assert.Equal("saved.log", opened.Filename);
            Directory.Delete(folder, true);
        }
    }
}
