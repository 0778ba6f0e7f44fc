/*
 * Checks two library pieces: the CRC routine against a known check value and its length argument,
 * and the information box, which must show its message and then dispose of itself after its timer.
 */
using System.Linq;
using System.Text;
using System.Windows.Forms;
using Jalbevel_Crc;
using Jalbevel_InformationBox;
using Xunit;

namespace MafFusion.Tests
{
    public class JalbevelTests
    {
        [Fact]
        public void FastCrc16IsTheCcittCrcOfTheGivenLength()
        {
            JalbevelCrc crc = new JalbevelCrc();
            byte[] check = Encoding.ASCII.GetBytes("123456789");
            // From a start value of 0xFFFF, the nine ASCII digits give 0x29B1, the usual check
            // value of the CCITT CRC-16 named in the test.
            Assert.Equal(0x29B1, crc.FastCrc16(0xFFFF, check, check.Length));
            // Only the first length bytes count.
            Assert.Equal(crc.FastCrc16(0xFFFF, Encoding.ASCII.GetBytes("1234"), 4), crc.FastCrc16(0xFFFF, check, 4));
            // Nine bytes and four bytes of the same array give different sums, so the length
            // argument really cuts the input short.
            Assert.NotEqual(crc.FastCrc16(0xFFFF, check, 9), crc.FastCrc16(0xFFFF, check, 4));
        }

        [Fact]
        public void InformationBoxShowsItsMessageAndClosesItself()
        {
            JalbevelInformationBox box = new JalbevelInformationBox { StringMessage = "Setup file has been saved to disk." };
            // SetTime gets 300, and the pump at the end waits up to 3000 ms for IsDisposed to turn
            // true.
            box.SetTime(300);
            box.Show();
            // DoEvents lets the shown form handle its pending messages before Visible and the
            // label text are checked.
            Application.DoEvents();
            Assert.True(box.Visible);
            Assert.Contains(box.Controls.Cast<Control>(), c => c.Text == "Setup file has been saved to disk.");
            Assert.True(Gui.Pump(() => box.IsDisposed, 3000));
        }
    }
}
