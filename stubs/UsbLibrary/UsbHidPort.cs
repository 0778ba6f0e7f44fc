// STAND-IN: a plain replacement for the outside USB HID library, which can't be had here.
// UsbHidPort hands each 64-byte output report to a SimulatedController (a stand-in for the
// device) and raises its reply later, on a worker thread, as a real HID reader thread does; the
// host forwards the reply to ObveLia on its UI thread. Only what ObveLia and the host call.
using System;
using System.Threading.Tasks;

namespace UsbLibrary
{
    public class ReportEventArgs : EventArgs
    {
        public ReportEventArgs(byte[] data)
        {
            Data = data;
        }

        public byte[] Data { get; private set; }
    }

    public class UsbHidPort
    {
        /// <summary>The attached device, or null while none is attached.</summary>
        public SpecifiedDevice SpecifiedDevice { get; private set; }

        /// <summary>Raised on a worker thread with each input report the device sends.</summary>
        public event EventHandler<ReportEventArgs> ReportReceived;

        public void Attach(SimulatedController controller)
        {
            SpecifiedDevice = new SpecifiedDevice(this, controller);
        }

        internal void Receive(byte[] report)
        {
            EventHandler<ReportEventArgs> handler = ReportReceived;
            if (handler != null) handler(this, new ReportEventArgs(report));
        }
    }

    public class SpecifiedDevice
    {
        private readonly UsbHidPort port;
        private readonly SimulatedController controller;
        private Task lastReply = Task.FromResult(0);

        internal SpecifiedDevice(UsbHidPort port, SimulatedController controller)
        {
            this.port = port;
            this.controller = controller;
        }

        public int OutputReportLength
        {
            get { return 64; }
        }

        /// <summary>Sends a report; the reply comes later through the port's ReportReceived,
        /// replies in the order of the requests.</summary>
        public void SendData(byte[] report)
        {
            byte[] request = (byte[])report.Clone();
            lock (this)
            {
                lastReply = lastReply.ContinueWith(t => port.Receive(controller.Answer(request)));
            }
        }
    }
}
