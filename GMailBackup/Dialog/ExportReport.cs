using System;
using System.Data;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows.Forms;

namespace GMailBackup.Dialog
{
    /// <summary>The report at the end of a backup: the files written under another name, which can be saved as CSV.</summary>
    public class ExportReport : Form
    {
        /// <summary>
        /// The same table the grid shows, so saving writes its current rows.
        /// </summary>
        private readonly DataTable m_objReport;

        public ExportReport(DataTable p_objReport)
        {
            m_objReport = p_objReport;
            Text = Common.ConfigurationManager.PRODUCTNAME + "- Report";
            StartPosition = FormStartPosition.CenterParent;
            ClientSize = new Size(640, 360);
            DataGridView dgvReport = new DataGridView { Dock = DockStyle.Fill, DataSource = p_objReport, ReadOnly = true, AllowUserToAddRows = false, RowHeadersVisible = false, AutoSizeColumnsMode = DataGridViewAutoSizeColumnsMode.Fill };
            Panel panelBottom = new Panel { Dock = DockStyle.Bottom, Height = 34 };
            Button btnSave = new Button { Text = "Save as CSV", Location = new Point(440, 5), Size = new Size(100, 25) };
            Button btnClose = new Button { Text = "Close", DialogResult = DialogResult.Cancel, Location = new Point(550, 5), Size = new Size(80, 25) };
            btnSave.Click += new EventHandler(btnSave_Click);
            panelBottom.Controls.AddRange(new Control[] { btnSave, btnClose });
            // The fill grid is added before the bottom panel so the panel is docked first and the
            // grid fills only the space left; swapping them puts the grid under the panel.
            Controls.Add(dgvReport);
            Controls.Add(panelBottom);
            CancelButton = btnClose;
        }

        private void btnSave_Click(object sender, EventArgs e)
        {
            using (SaveFileDialog dlg = new SaveFileDialog { Filter = "CSV files (*.csv)|*.csv", FileName = "Report.csv" })
            {
                if (dlg.ShowDialog(this) != DialogResult.OK)
                    return;
                // An existing file of that name is overwritten.
                using (StreamWriter writer = new StreamWriter(dlg.FileName))
                {
                    writer.WriteLine(string.Join(",", m_objReport.Columns.Cast<DataColumn>().Select(c => "\"" + c.ColumnName + "\"")));
                    foreach (DataRow row in m_objReport.Rows)
                        writer.WriteLine(string.Join(",", row.ItemArray.Select(v => "\"" + Convert.ToString(v).Replace("\"", "\"\"") + "\"")));
                }
            }
        }
    }
}
