// STAND-IN: a plain simulation of the MAF controller behind the USB port. It keeps its flash
// (erased = 0xFF), FRAM, version block and operating mode in memory and answers each request of
// shared/device-protocol.md from them.
using System;
using Jalbevel_Crc;

namespace UsbLibrary
{
    public class SimulatedController
    {
        private const byte ReadFlash = 30, EraseFlashPage = 20, WriteFlash = 40, ReadFram = 60, WriteFram = 70,
            CheckData = 4, GetVersion = 100, GetMode = 101, EnterUpdateMode = 201, ResetMcu = 5,
            ControllerActivated = 254, UnknownCommand = 255;
        private const ushort UpdateMode = 1, RunMode = 2;

        private readonly uint pageSize, setupStart, setupEnd, versionAddress;

        /// <param name="flashStart">address of Flash[0]</param>
        /// <param name="setupStart">the setup region, whose CRC CheckData answers</param>
        /// <param name="versionAddress">the running image's version block</param>
        public SimulatedController(uint flashStart, uint flashSize, uint pageSize, uint framSize,
            uint setupStart, uint setupEnd, uint versionAddress)
        {
            FlashStart = flashStart;
            Flash = new byte[flashSize];
            for (int i = 0; i < Flash.Length; i++) Flash[i] = 0xFF;
            Fram = new byte[framSize];
            this.pageSize = pageSize;
            this.setupStart = setupStart;
            this.setupEnd = setupEnd;
            this.versionAddress = versionAddress;
            Mode = RunMode;
        }

        public uint FlashStart { get; private set; }
        public byte[] Flash { get; private set; }
        /// <summary>FRAM, addressed from 0.</summary>
        public byte[] Fram { get; private set; }
        public ushort Mode { get; set; }
        /// <summary>While the controller runs a test it answers every request with ControllerActivated.</summary>
        public bool Activated { get; set; }

        private bool InFlash(uint address, uint count)
        {
            return address >= FlashStart && (ulong)address - FlashStart + count <= (ulong)Flash.Length;
        }

        internal byte[] Answer(byte[] request)
        {
            byte[] reply = new byte[64];
            reply[0] = 1;
            reply[1] = Activated ? ControllerActivated : request[1];
            if (Activated) return reply;
            uint address = BitConverter.ToUInt32(request, 2);
            ushort count = BitConverter.ToUInt16(request, 6);
            bool good;
            switch (request[1])
            {
                case ReadFlash:
                    good = count <= 52 && InFlash(address, count);
                    Reply(reply, good ? address : 0, count);
                    if (good) Array.Copy(Flash, address - FlashStart, reply, 8, count);
                    break;
                case EraseFlashPage:
                    good = InFlash(address, pageSize) && (address - FlashStart) % pageSize == 0;
                    Reply(reply, good ? address : 0, 0);
                    for (uint i = 0; good && i < pageSize; i++) Flash[address - FlashStart + i] = 0xFF;
                    break;
                case WriteFlash:
                    good = count <= 56 && InFlash(address, count);
                    Reply(reply, good ? address : 0, count);
                    // Flash bits are only cleared by a write; an erase sets them again.
                    for (int i = 0; good && i < count; i++) Flash[address - FlashStart + i] &= request[8 + i];
                    break;
                case ReadFram:
                    good = count <= 52 && (ulong)address + count <= (ulong)Fram.Length;
                    Reply(reply, good ? address : 0xFFFFFFFF, count);
                    if (good) Array.Copy(Fram, address, reply, 8, count);
                    break;
                case WriteFram:
                    good = count <= 56 && (ulong)address + count <= (ulong)Fram.Length;
                    Reply(reply, good ? address : 0xFFFFFFFF, count);
                    if (good) Array.Copy(request, 8, Fram, address, count);
                    break;
                case CheckData:
                    byte[] setup = new byte[setupEnd - setupStart];
                    Array.Copy(Flash, setupStart - FlashStart, setup, 0, setup.Length);
                    BitConverter.GetBytes(new JalbevelCrc().FastCrc16(0xFFFF, setup, setup.Length - 4)).CopyTo(reply, 2);
                    break;
                case GetVersion:
                    Array.Copy(Flash, versionAddress - FlashStart, reply, 2, 4);
                    break;
                case GetMode:
                    BitConverter.GetBytes(Mode).CopyTo(reply, 2);
                    break;
                case EnterUpdateMode:
                    Mode = UpdateMode;
                    break;
                case ResetMcu:
                    Mode = RunMode;
                    break;
                default:
                    reply[1] = UnknownCommand;
                    break;
            }
            return reply;
        }

        private static void Reply(byte[] reply, uint address, ushort count)
        {
            BitConverter.GetBytes(address).CopyTo(reply, 2);
            BitConverter.GetBytes(count).CopyTo(reply, 6);
        }
    }
}
