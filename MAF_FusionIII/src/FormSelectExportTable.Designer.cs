using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace MAF_FusionIII
{
    partial class FormSelectExportTable
    {
        /// <summary>
        /// Designer variable used to keep track of non-visual components.
        /// </summary>
        private IContainer components;
        
        private GroupBox groupBoxSelectTable;
        private RadioButton radioButtonMafOutputVoltage;
        private RadioButton radioButtonMafOutputFrequency;
        private RadioButton radioButtonMafInput2;
        private RadioButton radioButtonMafInput1;
        private Button buttonCancel;
        private Button buttonAccept;

        /// <summary>
        /// Disposes resources used by the form.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing) {
                if (this.components != null) {
                    this.components.Dispose();
                }
            }
            base.Dispose(disposing);
        }
        #region Windows Form Designer generated code

        /// <summary>
        /// This method is required for Windows Forms designer support.
        /// Do not change the method contents inside the source code editor. The Forms designer might
        /// not be able to load this method if it was changed manually.
        /// </summary>
        private void InitializeComponent()
        {
        	this.groupBoxSelectTable = new GroupBox();
        	this.radioButtonMafInput1 = new RadioButton();
        	this.radioButtonMafInput2 = new RadioButton();
        	this.radioButtonMafOutputFrequency = new RadioButton();
        	this.radioButtonMafOutputVoltage = new RadioButton();
        	this.buttonCancel = new Button();
        	this.buttonAccept = new Button();
        	this.groupBoxSelectTable.SuspendLayout();
            this.SuspendLayout();

        	this.groupBoxSelectTable.Controls.Add(this.radioButtonMafOutputVoltage);
        	this.groupBoxSelectTable.Controls.Add(this.radioButtonMafOutputFrequency);
        	this.groupBoxSelectTable.Controls.Add(this.radioButtonMafInput2);
        	this.groupBoxSelectTable.Controls.Add(this.radioButtonMafInput1);
        	this.groupBoxSelectTable.Location = new System.Drawing.Point(12, 10);
        	this.groupBoxSelectTable.Name = "groupBoxSelectTable";
        	this.groupBoxSelectTable.Size = new System.Drawing.Size(203, 168);
        	this.groupBoxSelectTable.TabIndex = 0;
        	this.groupBoxSelectTable.TabStop = false;
        	this.groupBoxSelectTable.Text = "Select Table";

        	this.radioButtonMafInput1.AutoSize = true;
        	this.radioButtonMafInput1.Location = new System.Drawing.Point(37, 32);
        	this.radioButtonMafInput1.Name = "radioButtonMafInput1";
        	this.radioButtonMafInput1.Size = new System.Drawing.Size(90, 17);
        	this.radioButtonMafInput1.TabIndex = 0;
        	this.radioButtonMafInput1.TabStop = true;
        	this.radioButtonMafInput1.Text = "MAF Input #1";
        	this.radioButtonMafInput1.UseVisualStyleBackColor = true;
            this.radioButtonMafInput1.CheckedChanged += new EventHandler(this.radioButtonMafInput1_CheckedChanged);

        	this.radioButtonMafInput2.AutoSize = true;
        	this.radioButtonMafInput2.Location = new System.Drawing.Point(37, 64);
        	this.radioButtonMafInput2.Name = "radioButtonMafInput2";
        	this.radioButtonMafInput2.Size = new System.Drawing.Size(90, 17);
        	this.radioButtonMafInput2.TabIndex = 1;
        	this.radioButtonMafInput2.TabStop = true;
        	this.radioButtonMafInput2.Text = "MAF Input #2";
        	this.radioButtonMafInput2.UseVisualStyleBackColor = true;
            this.radioButtonMafInput2.CheckedChanged += new EventHandler(this.radioButtonMafInput2_CheckedChanged);

        	this.radioButtonMafOutputFrequency.AutoSize = true;
        	this.radioButtonMafOutputFrequency.Location = new System.Drawing.Point(37, 98);
        	this.radioButtonMafOutputFrequency.Name = "radioButtonMafOutputFrequency";
        	this.radioButtonMafOutputFrequency.Size = new System.Drawing.Size(135, 17);
        	this.radioButtonMafOutputFrequency.TabIndex = 2;
        	this.radioButtonMafOutputFrequency.TabStop = true;
        	this.radioButtonMafOutputFrequency.Text = "MAF Output Frequency";
        	this.radioButtonMafOutputFrequency.UseVisualStyleBackColor = true;
            this.radioButtonMafOutputFrequency.CheckedChanged += new EventHandler(this.radioButtonMafOutputFrequency_CheckedChanged);

        	this.radioButtonMafOutputVoltage.AutoSize = true;
        	this.radioButtonMafOutputVoltage.Location = new System.Drawing.Point(37, 130);
        	this.radioButtonMafOutputVoltage.Name = "radioButtonMafOutputVoltage";
        	this.radioButtonMafOutputVoltage.Size = new System.Drawing.Size(121, 17);
        	this.radioButtonMafOutputVoltage.TabIndex = 3;
        	this.radioButtonMafOutputVoltage.TabStop = true;
        	this.radioButtonMafOutputVoltage.Text = "MAF Output Voltage";
        	this.radioButtonMafOutputVoltage.UseVisualStyleBackColor = true;
            this.radioButtonMafOutputVoltage.CheckedChanged += new EventHandler(this.radioButtonMafOutputVoltage_CheckedChanged);

        	this.buttonCancel.Location = new System.Drawing.Point(236, 146);
        	this.buttonCancel.Name = "buttonCancel";
        	this.buttonCancel.Size = new System.Drawing.Size(84, 32);
        	this.buttonCancel.TabIndex = 1;
        	this.buttonCancel.Text = "Cancel";
        	this.buttonCancel.UseVisualStyleBackColor = true;
            this.buttonCancel.Click += new EventHandler(this.buttonCancel_Click);

        	this.buttonAccept.Location = new System.Drawing.Point(236, 100);
        	this.buttonAccept.Name = "buttonAccept";
        	this.buttonAccept.Size = new System.Drawing.Size(84, 32);
        	this.buttonAccept.TabIndex = 2;
        	this.buttonAccept.Text = "Accept";
        	this.buttonAccept.UseVisualStyleBackColor = true;
            this.buttonAccept.Click += new EventHandler(this.buttonAccept_Click);

            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(332, 186);
            this.ControlBox = false;
            this.Controls.Add(this.buttonAccept);
            this.Controls.Add(this.buttonCancel);
            this.Controls.Add(this.groupBoxSelectTable);
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "FormSelectExportTable";
            this.ShowInTaskbar = false;
            this.StartPosition = FormStartPosition.CenterParent;
            this.Text = "Export CSV Data";
            this.TopMost = true;
        	this.groupBoxSelectTable.ResumeLayout(false);
        	this.groupBoxSelectTable.PerformLayout();
            this.ResumeLayout(false);
        }
        #endregion
    }
}
