/*
 * Lets the user pick one of four tables to export. Each radio button's CheckedChanged handler
 * writes its choice into the shared selection field, Accept closes the form keeping that value,
 * and Cancel resets it to none before closing. GetSelection returns the field.
 */
using System;
using System.Windows.Forms;

namespace MAF_FusionIII
{
    public partial class FormSelectExportTable : Form
    {
        /// <summary>
        /// none is the initial value and the one Cancel leaves, meaning no table was chosen.
        /// </summary>
        public enum ExportSelection {
            mafInput1,
            mafInput2,
            mafOutputFrequency,
            mafOutputVoltage,
            none
        }
        private ExportSelection selection = ExportSelection.none;

        public FormSelectExportTable()
        {
            InitializeComponent();
        }

        public ExportSelection GetSelection() {
            return selection;
        }

        private void buttonCancel_Click(object sender, EventArgs e) {
            selection = ExportSelection.none;
            this.Close();
        }

        /// <summary>
        /// If no radio button was checked, the selection stays none.
        /// </summary>
        private void buttonAccept_Click(object sender, EventArgs e) {
            this.Close();
        }

        /// <summary>
        /// CheckedChanged fires on both the newly checked and the newly unchecked button, so the
        /// Checked test keeps the unchecked one from overwriting the choice.
        /// </summary>
        private void radioButtonMafInput1_CheckedChanged(object sender, EventArgs e) {
            if (radioButtonMafInput1.Checked) {
                selection = ExportSelection.mafInput1;
            }
        }

        private void radioButtonMafInput2_CheckedChanged(object sender, EventArgs e) {
            if (radioButtonMafInput2.Checked) {
                selection = ExportSelection.mafInput2;
            }
        }

        private void radioButtonMafOutputFrequency_CheckedChanged(object sender, EventArgs e) {
            if (radioButtonMafOutputFrequency.Checked) {
                selection = ExportSelection.mafOutputFrequency;
            }
        }

        private void radioButtonMafOutputVoltage_CheckedChanged(object sender, EventArgs e) {
            if (radioButtonMafOutputVoltage.Checked) {
                selection = ExportSelection.mafOutputVoltage;
            }
        }
    }
}
