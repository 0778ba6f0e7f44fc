/*
 * Drives the export-table dialog that FormMain.ExportTable opens, answering it through handlers
 * registered before each call. It checks that the value returned follows the button pressed, not
 * just the radio button that is checked.
 */
using System.Windows.Forms;
using MAF_FusionIII;
using Xunit;

namespace MafFusion.Tests
{
    public class ProgramTests
    {
        [Fact]
        public void ExportTableGivesTheCheckedTableOnAcceptAndNoneOnCancel()
        {
            using (FormMain main = Gui.NewMain())
            {
                // The handler is registered before ExportTable is called, because the assertion
                // needs the value returned after the dialog has been answered.
                Gui.WhenShown<FormSelectExportTable>(f =>
                {
                    Gui.Find<RadioButton>(f, "radioButtonMafInput2").Checked = true;
                    Gui.Find<Button>(f, "buttonAccept").PerformClick();
                });
                Assert.Equal(FormSelectExportTable.ExportSelection.mafInput2, main.ExportTable());

                Gui.WhenShown<FormSelectExportTable>(f =>
                {
                    Gui.Find<RadioButton>(f, "radioButtonMafOutputVoltage").Checked = true;
                    // A radio button is checked but Cancel is pressed, so the result must be none
                    // rather than the checked table.
                    Gui.Find<Button>(f, "buttonCancel").PerformClick();
                });
                Assert.Equal(FormSelectExportTable.ExportSelection.none, main.ExportTable());
            }
        }
    }
}
