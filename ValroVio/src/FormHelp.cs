/*
 * Shows a help PDF, stored as embedded resource bytes, in a viewer that is filled when the form
 * loads, with toolbar buttons to page back, page forward and close.
 */
using System;
using System.IO;
using System.Windows.Forms;

namespace ValroVio
{
    public partial class FormHelp : Form
    {
        #region Constructor
        public FormHelp()
        {
            InitializeComponent();
        }
        #endregion Constructor

        #region Events
        private void FormHelp_Load(object sender, EventArgs e)
        {
            // The PDF is read from the compiled resources, so no file on disk is needed.
            Byte[] b = ValroVio.Properties.Resources.Numeric_Grid_Control_Help;
            MemoryStream ms = new MemoryStream(b);
            pdfDocumentViewer1.LoadFromStream(ms);
        }

        private void toolStripButtonClose_Click(object sender, EventArgs e)
        {
            this.Close();
        }

        /// <summary>
        /// The up-arrow button moves back one page and the down-arrow button moves forward one.
        /// </summary>
        private void toolStripButtonUpPage_Click(object sender, EventArgs e)
        {
            pdfDocumentViewer1.GoToPreviousPage();
        }

        private void toolStripButtonDownPage_Click(object sender, EventArgs e)
        {
            pdfDocumentViewer1.GoToNextPage();
        }
        #endregion Events
    }
}
