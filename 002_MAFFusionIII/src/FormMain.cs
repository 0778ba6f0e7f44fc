using System;
using System.Windows.Forms;

namespace MAF_FusionIII
{
    /// <summary>
    /// The program's window: a tab for each control and the menus that call the file classes.
    /// </summary>
    public class FormMain : Form
    {
        public readonly TabControl Tabs = new TabControl { Dock = DockStyle.Fill };
        public readonly MenuStrip Menu = new MenuStrip();
        public readonly ValroVio.JalbevelDataGrid SetupGrid = new ValroVio.JalbevelDataGrid { Dock = DockStyle.Fill };
        /// <summary>The four tables, one a column: the order of FormSelectExportTable's choices.</summary>
        public readonly CalleLin.JalbevelGrid TableGrid = new CalleLin.JalbevelGrid { Dock = DockStyle.Fill };
        public readonly DataChartControl.DataChart DataChart = new DataChartControl.DataChart { Dock = DockStyle.Fill };
        public readonly FenvaRix.FenvaRix Curve = new FenvaRix.FenvaRix { Dock = DockStyle.Fill };
        public readonly StripChart.StripChart StripChart = new StripChart.StripChart { Dock = DockStyle.Fill };

        public FormMain()
        {
            Text = "MAF Fusion III";
            Size = new System.Drawing.Size(1000, 700);
            AddTab("Setup Table", SetupGrid);
            AddTab("Tables", TableGrid);
            AddTab("Data Log", DataChart);
            AddTab("Strip Chart", StripChart);
            AddTab("Curve", Curve);
            TableGrid.Columns = 4;
            string[] tables = { "MAF Input #1", "MAF Input #2", "MAF Output Frequency", "MAF Output Voltage" };
            for (int i = 0; i < tables.Length; i++)
            {
                TableGrid.GridColumns[i].ColumnFormat = new CalleLin.GridColumnFormat(tables[i], 140, true,
                    0, i == 2 ? 15000 : 5, false, i == 2 ? 0 : 3);
            }

            ToolStripMenuItem file = new ToolStripMenuItem("&File");
            file.DropDownItems.Add("&Export Table...", null, (s, e) => ExportTable());
            file.DropDownItems.Add("E&xit", null, (s, e) => Close());
            Menu.Items.Add(file);
            Controls.Add(Tabs);
            Controls.Add(Menu);
            MainMenuStrip = Menu;
        }

        private void AddTab(string title, Control control)
        {
            TabPage page = new TabPage(title);
            page.Controls.Add(control);
            Tabs.TabPages.Add(page);
        }

        /// <summary>
        /// Asks which table to export; the tables themselves come with the grids.
        /// </summary>
        public FormSelectExportTable.ExportSelection ExportTable()
        {
            using (FormSelectExportTable form = new FormSelectExportTable())
            {
                form.ShowDialog(this);
                return form.GetSelection();
            }
        }
    }
}
