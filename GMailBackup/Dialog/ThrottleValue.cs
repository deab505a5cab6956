/*
 * Runs a fixed dialog where the user builds a list of daily time slots, each with a throttle
 * value, plus one internal bandwidth figure, and returns them to the caller through an event.
 * btnAdd_Click checks the From/To pickers and, through CheckSlotRange, blocks exact duplicates or
 * removes overlapping rows after asking, then adds a grid row whose Tag is a ThrottleDates holding
 * the full picker values. btnOk_Click checks the inputs again, scales the bandwidth when the unit
 * is "mbps", copies each tagged grid row into the shared DataTable, raises OnThrottleInfo with it
 * and closes. The row Tags are the state both paths read. A row without a ThrottleDates Tag would
 * fail their casts.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using System.Data.OleDb;
using Logger;
using GalneVan.Tools;
using COMMON = GMailBackup.Common;

namespace GMailBackup.Dialog
{
    public class ThrottleValue : System.Windows.Forms.Form
    {
        public delegate void dThrottleInfo(DataTable p_dtTrottleVal);
        /// <summary>
        /// Raised only by btnOk_Click, right before Close. Subscribers get the f_objThrottleDT
        /// instance itself, which the next OK click clears and refills.
        /// </summary>
        public event dThrottleInfo OnThrottleInfo = null;
        /// <summary>
        /// Form1_MouseDown passes these to SendMessage. A left press on the header panel is then
        /// handled as a press on the title bar, so the user can drag the dialog by its header.
        /// </summary>
        public const int WM_NCLBUTTONDOWN = 0xA1;
        public const int HT_CAPTION = 0x2;
        /// <summary>
        /// Built once in the constructor and reused across OK clicks, so its four columns stay
        /// fixed for the form's lifetime.
        /// </summary>
        DataTable f_objThrottleDT = null;
        int m_rowCount = 0;
        #region Private Variable
        ExceptionLogger m_objExceptionLogger = new ExceptionLogger("ThrottleValue");
       
        #endregion
        #region "Windows Method"
     
        [DllImportAttribute("user32.dll")]
        public static extern int SendMessage(IntPtr hWnd, int Msg, int wParam, int lParam);
        [DllImportAttribute("user32.dll")]
        public static extern bool ReleaseCapture();
        #endregion

        public ThrottleValue()
        {
            InitializeComponent();
            f_objThrottleDT = new DataTable();
            // The column order must match the Rows.Add call in btnOk_Click: start, end, throttle
            // taken from grid cell 2, then bandwidth.
            f_objThrottleDT.Columns.Add("From Date", typeof(DateTime));
            f_objThrottleDT.Columns.Add("To Date", typeof(DateTime));
            f_objThrottleDT.Columns.Add("Throttle Value", typeof(float));
            f_objThrottleDT.Columns.Add("Internal Bandwidth", typeof(Int64));

        }
        private void btnAdd_Click(object sender, EventArgs e)
        {
            bool l_isSameDate = false;
            ThrottleDates throttleDate = null;
            try
            {
                if (dt_FromTime.Value != DateTime.MinValue)
                {
                    if (dt_ToTime.Value != DateTime.MinValue)
                    {
                        decimal l_ThrottlePerc = nThrotlevalue.Value;
                        // Only the time of day is compared, parsed from the pickers' Text. For
                        // example, From 11:59 and To 11:59 gives 0 and From 23:59 to 11:59 gives
                        // 1, and both are rejected before any grid lookup.
                        if (((TimeSpan.Compare(Convert.ToDateTime(dt_FromTime.Text).TimeOfDay, Convert.ToDateTime(dt_ToTime.Text).TimeOfDay))) >= 0 == true)
                        {
                            SysUtil.ShowAlert(COMMON.Constants.CAPTION, COMMON.Constants.PRODUCTNAME, "Please select valid time interval.From date should be less than To date.", Choice.OK, IconType.Information);
                            return;
                        }
                        else
                        {
                            // With an empty grid, CheckSlotRange is skipped and l_isSameDate stays
                            // false, so the first valid slot is always added.
                            if (SysdgvBandwidth.RowCount != 0)
                            {
                                l_isSameDate = CheckSlotRange(dt_FromTime.Value, dt_ToTime.Value, l_ThrottlePerc);


                            }
                            if (!l_isSameDate)
                            {
                                // The visible cells hold only TimeOfDay values. The Tag keeps the
                                // full DateTime values that CheckSlotRange compares and
                                // btnOk_Click copies out.
                                int rowid = SysdgvBandwidth.Rows.Add(dt_FromTime.Value.TimeOfDay, dt_ToTime.Value.TimeOfDay, nThrotlevalue.Value);
                                throttleDate = new ThrottleDates(); throttleDate.StartDate = dt_FromTime.Value; throttleDate.EndDate = dt_ToTime.Value;
                                SysdgvBandwidth.Rows[rowid].Tag = throttleDate;
                            }
                        }
                    }
                }
                btnDelete.Enabled = true;

            }
            catch (Exception ee)
            {
                m_objExceptionLogger.LogError("ThrottleValue", "btnAdd_Click", ee);

            }
            finally
            {
                throttleDate = null;
            }
           

        }
        private void checkSameDate(ref DataGridView SysdgvBandwidth, DateTime p_startDate, DateTime p_ToDate, decimal p_ThrottlePerc)
        {
            var l_issamedate = false;
            ThrottleDates throttleDate = null;
            try
            {
                for (var i = 0; i < SysdgvBandwidth.Rows.Count; i++)
                {
                    throttleDate = (ThrottleDates)SysdgvBandwidth.Rows[i].Tag;
                    if (throttleDate.StartDate.Equals(p_startDate) && (throttleDate.EndDate.Equals(p_ToDate)))
                    {
                        l_issamedate = true;
                    }
                }

            }
            catch (Exception error)
            {
                m_objExceptionLogger.LogError("ThrottleValue", "checkSameDate", error);
            }


        }
        /// <summary>
        /// Returns true when the new slot must not be added. Rows are compared using full DateTime
        /// values, not only the time of day. An exact start/end match shows an alert and returns
        /// true at once. A row lying wholly before or after the new slot is no conflict. Any other
        /// row overlaps: the user is asked once, No returns true, and Yes removes that row and
        /// every later overlapping row without asking again, then returns false. Example: with the
        /// row 10:00–12:00 and the new slot 11:00–13:00, 11:00 is after 10:00 but before 12:00, and
        /// not before 10:00, so it overlaps.
        /// </summary>
        private bool CheckSlotRange(DateTime p_startDate, DateTime p_EndDate, decimal p_ThrottlePerc)
        {
            bool l_isTimeRangeExist = false;
            bool l_replaceConfirmed = false;
            ThrottleDates throttleDate = null;
            try
            {
                for (var i = 0; i < SysdgvBandwidth.Rows.Count; i++)
                {


                    throttleDate = (ThrottleDates)SysdgvBandwidth.Rows[i].Tag;

                    if (p_startDate == throttleDate.StartDate && p_EndDate == throttleDate.EndDate)
                    {
                        l_isTimeRangeExist = true;
                        var retValue = SysUtil.ShowAlert(COMMON.Constants.COMPANY_NAME, COMMON.Constants.PRODUCTNAME, "This time slot already exists.", Choice.OK, IconType.Question);
                        
                        if ((DialogResult.Yes).Equals(retValue))
                        {
                        }
                        return l_isTimeRangeExist;

                    }
                    else if (p_startDate > throttleDate.StartDate && (p_startDate >= throttleDate.EndDate))
                    {
                        // The new slot starts at or after this row's end, so back-to-back slots
                        // such as 10:00–12:00 then 12:00–14:00 are accepted.
                        l_isTimeRangeExist = false;
                    }
                    else if (p_startDate < throttleDate.StartDate && p_EndDate <= throttleDate.StartDate)
                    {
                        // The new slot ends at or before this row's start.
                        l_isTimeRangeExist = false;
                    }
                    
                    else
                    {
                        if (!l_replaceConfirmed)
                        {
                            var retValue = SysUtil.ShowAlert(COMMON.Constants.COMPANY_NAME, COMMON.Constants.PRODUCTNAME, "This time slot is already occupied.Do you want to change time slot?", Choice.YESNO, IconType.Question);
                            
                            l_replaceConfirmed = (DialogResult.Yes).Equals(retValue);
                            if (!l_replaceConfirmed) { return true; }
                        }
                        // After RemoveAt, the next row shifts into index i. The i-- keeps the loop
                        // from skipping it.
                        SysdgvBandwidth.Rows.RemoveAt(i); i--; l_isTimeRangeExist = false;
                    }
                }
               
            }
            catch (Exception error)
            {
                m_objExceptionLogger.LogError("ThrottleValue", "CheckSlotRange", error);
            }

            // Reached when no exact duplicate was found and every overlap was removed. After a
            // caught exception it holds whatever was last assigned.
            return l_isTimeRangeExist;
        }

        /// <summary>
        /// Compares only the time of day. A row conflicts when its slot strictly contains the new
        /// start time; Yes removes that row and No marks the range as taken.
        /// </summary>
        private bool CheckSlotRange1(ref DataGridView SysdgvBandwidth, DateTime p_startDate, DateTime p_ToDate, decimal p_ThrottlePerc)
        {
            bool l_isTimeRangeWithInExist = false;
            ThrottleDates throttleDate = null;
            try
            {
                for (var i = 0; i < SysdgvBandwidth.Rows.Count; i++)
                {
                    throttleDate = (ThrottleDates)SysdgvBandwidth.Rows[i].Tag;
                    if (((throttleDate.StartDate.TimeOfDay < p_startDate.TimeOfDay) && (throttleDate.EndDate.TimeOfDay > p_startDate.TimeOfDay)))
                    {
                        var retValue = SysUtil.ShowAlert(COMMON.Constants.COMPANY_NAME, COMMON.Constants.PRODUCTNAME, "This time slot is already occupied.Do you want to change time slot?", Choice.YESNO, IconType.Question);
                      
                        if ((DialogResult.Yes).Equals(retValue))
                        {
                            SysdgvBandwidth.Rows.RemoveAt(i);
                            l_isTimeRangeWithInExist = false;
                        }
                        else
                        {
                            l_isTimeRangeWithInExist = true;
                        }
                    }
                }



            }
            catch (Exception error)
            {
                m_objExceptionLogger.LogError("ThrottleValue", "CheckSlotRange1", error);
            }

            return l_isTimeRangeWithInExist;
        }
        /// <summary>
        ///  This method is used to handle mousedown event.
        /// </summary>
        private void Form1_MouseDown(object sender, System.Windows.Forms.MouseEventArgs e)
        {
            if (e.Button == System.Windows.Forms.MouseButtons.Left)
            {
                // Capture must be released first so the system's window-move handling can take
                // over the mouse.
                ReleaseCapture();
                SendMessage(this.Handle, WM_NCLBUTTONDOWN, HT_CAPTION, 0);
            }
        }


        private void btnOk_Click(object sender, EventArgs e)
        {
            // Cleared before any check, so an early return below leaves the table empty until a
            // later OK succeeds.
            f_objThrottleDT.Clear();
            ThrottleDates throttleDate = null;
            DateTime l_startTime; DateTime l_EndTime; int l_retVal; decimal l_Bandwidth;
            try
            {

                // nBandwidthvalue is limited to 0–1024 by the designer, so only zero needs
                // rejecting here.
                if (nBandwidthvalue.Value == 0)
                {
                    SysUtil.ShowAlert(COMMON.Constants.COMPANY_NAME, COMMON.Constants.PRODUCTNAME, "Please provide internal bandwidth.", Choice.OK, IconType.Question);
                    return;
                  
                }
                if (cbUnit.Text == null)
                {
                    SysUtil.ShowAlert(COMMON.Constants.COMPANY_NAME, COMMON.Constants.PRODUCTNAME, "Please provide bandwidth unit.", Choice.OK, IconType.Question);
                    return;
                   
                }
                // Repeats the add-time check on the current picker values only. Rows already in
                // the grid are not checked again.
                l_startTime=Convert.ToDateTime(dt_FromTime.Text); l_EndTime= Convert.ToDateTime(dt_ToTime.Text);
                l_retVal=TimeSpan.Compare(l_startTime.TimeOfDay,l_EndTime.TimeOfDay);

                // TimeSpan.Compare returns -1, 0 or 1, so this rejects a From time equal to or
                // later than the To time.
                if (l_retVal == 0 || l_retVal == 1)
                {
                    SysUtil.ShowAlert(COMMON.Constants.CAPTION, COMMON.Constants.PRODUCTNAME, "Please select valid time interval.( 'From date' should be less than or equal to 'To date'.)", Choice.OK, IconType.Information);
                    return;
                }
                if(nThrotlevalue==null)
                {
                    SysUtil.ShowAlert(COMMON.Constants.COMPANY_NAME, COMMON.Constants.PRODUCTNAME, "Please provide throttle value.", Choice.OK, IconType.Question);
                   return;
                }
                else if(nThrotlevalue.Value==0) {
                    SysUtil.ShowAlert(COMMON.Constants.COMPANY_NAME, COMMON.Constants.PRODUCTNAME, "Please provide throttle value.", Choice.OK, IconType.Question);
                   return;
                }
                
                // With an empty grid nothing is copied, but the event below still fires with an
                // empty table.
                if (SysdgvBandwidth.Rows.Count > 0)
                {
                    l_Bandwidth = nBandwidthvalue.Value;
                    try
                    {
                        // Only the exact text "mbps" scales the value. For example, 5 becomes
                        // 5000, and any other unit text passes through unchanged.
                        if(cbUnit.Text.Equals("mbps"))
                            l_Bandwidth = l_Bandwidth * 1000;
                    }
                    catch (Exception ex)
                    {
                        m_objExceptionLogger.LogError("ThrottleValue", "btnOk_Click", "conversion mbps to kbps", ex);
                    }

                    for (var i = 0; i < SysdgvBandwidth.Rows.Count; i++)
                    {
                        try
                        {
                            // Each row has its own try. A row whose Tag cast or add fails is
                            // logged and skipped, and the remaining rows are still copied.
                            throttleDate = (ThrottleDates)SysdgvBandwidth.Rows[i].Tag;

                            // The throttle comes from the grid's third cell, the value captured
                            // when the row was added, not from the picker's current value.
                            f_objThrottleDT.Rows.Add(throttleDate.StartDate,
                                                     throttleDate.EndDate,
                                                     SysdgvBandwidth.Rows[i].Cells[2].Value,
                                                     l_Bandwidth);
                            throttleDate = null;
                        }
                        catch (Exception ex)
                        {
                            m_objExceptionLogger.LogError("ThrottleValue", "btnOk_Click", "bandwidth loop", ex);
                        }
                    }

                }

                if (OnThrottleInfo != null) OnThrottleInfo(f_objThrottleDT);
                this.Close();
            }
            catch (Exception ee)
            {
                m_objExceptionLogger.LogError("ThrottleValue", "btnOk_Click", ee);
            }
            throttleDate = null;
        }

        private void nBandwidthvalue_ValueChanged(object sender, EventArgs e)
        {

        }

        private void nThrotlevalue_ValueChanged(object sender, EventArgs e)
        {

        }

        private void pnlThrotlingHeader_Paint(object sender, PaintEventArgs e)
        {

        }

        private void SysdgvBandwidth_CellContentClick(object sender, DataGridViewCellEventArgs e)
        {

        }

        /// <summary>
        /// Removes every selected row (the grid uses full-row selection). Delete is disabled once
        /// the grid is empty, and btnAdd_Click enables it again.
        /// </summary>
        private void btnDelete_Click(object sender, EventArgs e)
        {
            try
            {
                foreach (DataGridViewRow l_drvSelectedItem in SysdgvBandwidth.SelectedRows)
                    SysdgvBandwidth.Rows.Remove(l_drvSelectedItem);
                if (SysdgvBandwidth.Rows.Count == 0) { btnDelete.Enabled = false; }
            }
            catch (Exception ex)
            {
                m_objExceptionLogger.LogError("ThrottleValue", "btnDelete_Click", ex);
            }
         
        }

        private void ThrottleValue_Load(object sender, EventArgs e)
        {
            // The caption comes from configuration at load, replacing whatever the designer
            // resources set.
            this.Text = COMMON.ConfigurationManager.PRODUCTNAME;
        }

        private void ThrottleValue_FormClosing(object sender, FormClosingEventArgs e)
        {
            m_objExceptionLogger.LogError("ThrottleValue", "ThrottleValue_FormClosing", "ThrottleValue_FormClosing");
            try
            {


            }
            catch (Exception ex)
            {
                m_objExceptionLogger.LogError("ThrottleValue", "ThrottleValue_FormClosing", ex);
            }
        }

        private void ThrottleValue_FormClosed(object sender, FormClosedEventArgs e)
        {
            m_objExceptionLogger.LogError("ThrottleValue", "ThrottleValue_FormClosed", "ThrottleValue_FormClosed");
            try
            {

                this.Close();
            }
            catch (Exception ex)
            {
                m_objExceptionLogger.LogError("ThrottleValue", "ThrottleValue_FormClosed", ex);
            }
        }

        #region Windows Form Designer generated code

        private System.ComponentModel.IContainer components = null;
        private System.Windows.Forms.TableLayoutPanel tableLayoutPanel1;
        private System.Windows.Forms.Panel panelSeperator;
        private System.Windows.Forms.GroupBox groupBox1;
        private System.Windows.Forms.Button btnAdd;
        private System.Windows.Forms.NumericUpDown nThrotlevalue;
        private System.Windows.Forms.DateTimePicker dt_FromTime;
        private System.Windows.Forms.DateTimePicker dt_ToTime;
        private System.Windows.Forms.Label lblThrottleVale;
        private System.Windows.Forms.Label lblFrom;
        private System.Windows.Forms.DataGridViewTextBoxColumn cFrom;
        private System.Windows.Forms.DataGridViewTextBoxColumn cTo;
        private System.Windows.Forms.DataGridViewTextBoxColumn cBandwidth;
        private System.Windows.Forms.Panel panelFooter;
        private System.Windows.Forms.Panel pnlThrotlingHeader;
        private System.Windows.Forms.Button btnOk;
        /// <summary>
        /// Internal, so other classes in the assembly can reach the grid. Its rows are expected to
        /// carry ThrottleDates Tags.
        /// </summary>
        internal System.Windows.Forms.DataGridView SysdgvBandwidth;
        private System.Windows.Forms.Button btnDelete;
        private System.Windows.Forms.Label syslblPerc;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.GroupBox gbInternalBandwidth;
        private System.Windows.Forms.NumericUpDown nBandwidthvalue;
        private System.Windows.Forms.Label lblBandwidth;
        private System.Windows.Forms.ComboBox cbUnit;
        private System.Windows.Forms.Label lblUnit;
        private System.Windows.Forms.Label lblHeading;

        /// <summary>
        /// Disposes the designer's component container when disposing explicitly, then lets the
        /// base form release its controls and handle.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ThrottleValue));
            this.tableLayoutPanel1 = new System.Windows.Forms.TableLayoutPanel();
            this.panelFooter = new System.Windows.Forms.Panel();
            this.btnDelete = new System.Windows.Forms.Button();
            this.btnOk = new System.Windows.Forms.Button();
            this.groupBox1 = new System.Windows.Forms.GroupBox();
            this.syslblPerc = new System.Windows.Forms.Label();
            this.btnAdd = new System.Windows.Forms.Button();
            this.nThrotlevalue = new System.Windows.Forms.NumericUpDown();
            this.dt_FromTime = new System.Windows.Forms.DateTimePicker();
            this.dt_ToTime = new System.Windows.Forms.DateTimePicker();
            this.label1 = new System.Windows.Forms.Label();
            this.lblThrottleVale = new System.Windows.Forms.Label();
            this.lblFrom = new System.Windows.Forms.Label();
            this.gbInternalBandwidth = new System.Windows.Forms.GroupBox();
            this.nBandwidthvalue = new System.Windows.Forms.NumericUpDown();
            this.lblBandwidth = new System.Windows.Forms.Label();
            this.cbUnit = new System.Windows.Forms.ComboBox();
            this.lblUnit = new System.Windows.Forms.Label();
            this.SysdgvBandwidth = new System.Windows.Forms.DataGridView();
            this.cFrom = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.cTo = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.cBandwidth = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.panelSeperator = new System.Windows.Forms.Panel();
            this.pnlThrotlingHeader = new System.Windows.Forms.Panel();
            this.lblHeading = new System.Windows.Forms.Label();
            this.tableLayoutPanel1.SuspendLayout();
            this.panelFooter.SuspendLayout();
            this.groupBox1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.nThrotlevalue)).BeginInit();
            this.gbInternalBandwidth.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.nBandwidthvalue)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.SysdgvBandwidth)).BeginInit();
            this.pnlThrotlingHeader.SuspendLayout();
            this.SuspendLayout();
            // 
            // tableLayoutPanel1
            // 
            resources.ApplyResources(this.tableLayoutPanel1, "tableLayoutPanel1");
            this.tableLayoutPanel1.Controls.Add(this.panelFooter, 0, 5);
            this.tableLayoutPanel1.Controls.Add(this.groupBox1, 0, 2);
            this.tableLayoutPanel1.Controls.Add(this.gbInternalBandwidth, 0, 1);
            this.tableLayoutPanel1.Controls.Add(this.SysdgvBandwidth, 0, 4);
            this.tableLayoutPanel1.Controls.Add(this.panelSeperator, 0, 3);
            this.tableLayoutPanel1.Controls.Add(this.pnlThrotlingHeader, 0, 0);
            this.tableLayoutPanel1.Name = "tableLayoutPanel1";
            // 
            // panelFooter
            // 
            this.panelFooter.BackgroundImage = global::GMailBackup.Properties.Resources.back3;
            this.panelFooter.Controls.Add(this.btnDelete);
            this.panelFooter.Controls.Add(this.btnOk);
            resources.ApplyResources(this.panelFooter, "panelFooter");
            this.panelFooter.Name = "panelFooter";
            // 
            // btnDelete
            // 
            resources.ApplyResources(this.btnDelete, "btnDelete");
            this.btnDelete.Name = "btnDelete";
            this.btnDelete.UseVisualStyleBackColor = true;
            this.btnDelete.Click += new System.EventHandler(this.btnDelete_Click);
            // 
            // btnOk
            // 
            resources.ApplyResources(this.btnOk, "btnOk");
            this.btnOk.Name = "btnOk";
            this.btnOk.UseVisualStyleBackColor = true;
            this.btnOk.Click += new System.EventHandler(this.btnOk_Click);
            // 
            // groupBox1
            // 
            this.groupBox1.Controls.Add(this.syslblPerc);
            this.groupBox1.Controls.Add(this.btnAdd);
            this.groupBox1.Controls.Add(this.nThrotlevalue);
            this.groupBox1.Controls.Add(this.dt_FromTime);
            this.groupBox1.Controls.Add(this.dt_ToTime);
            this.groupBox1.Controls.Add(this.label1);
            this.groupBox1.Controls.Add(this.lblThrottleVale);
            this.groupBox1.Controls.Add(this.lblFrom);
            resources.ApplyResources(this.groupBox1, "groupBox1");
            this.groupBox1.ForeColor = System.Drawing.Color.MidnightBlue;
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.TabStop = false;
            // 
            // syslblPerc
            // 
            resources.ApplyResources(this.syslblPerc, "syslblPerc");
            this.syslblPerc.Name = "syslblPerc";
            // 
            // btnAdd
            // 
            resources.ApplyResources(this.btnAdd, "btnAdd");
            this.btnAdd.Name = "btnAdd";
            this.btnAdd.UseVisualStyleBackColor = true;
            this.btnAdd.Click += new System.EventHandler(this.btnAdd_Click);
            // 
            // nThrotlevalue
            // 
            resources.ApplyResources(this.nThrotlevalue, "nThrotlevalue");
            this.nThrotlevalue.Name = "nThrotlevalue";
            this.nThrotlevalue.Value = new decimal(new int[] {
            100,
            0,
            0,
            0});
            this.nThrotlevalue.ValueChanged += new System.EventHandler(this.nThrotlevalue_ValueChanged);
            // 
            // dt_FromTime
            // 
            this.dt_FromTime.CalendarForeColor = System.Drawing.Color.MidnightBlue;
            resources.ApplyResources(this.dt_FromTime, "dt_FromTime");
            this.dt_FromTime.Format = System.Windows.Forms.DateTimePickerFormat.Custom;
            this.dt_FromTime.Name = "dt_FromTime";
            this.dt_FromTime.ShowUpDown = true;
            this.dt_FromTime.Value = new System.DateTime(System.DateTime.Now.Year, System.DateTime.Now.Month, System.DateTime.Now.Day, 11, 59, 0, 0);
            // 
            // dt_ToTime
            // 
            resources.ApplyResources(this.dt_ToTime, "dt_ToTime");
            this.dt_ToTime.Format = System.Windows.Forms.DateTimePickerFormat.Custom;
            this.dt_ToTime.Name = "dt_ToTime";
            this.dt_ToTime.ShowUpDown = true;
            this.dt_ToTime.Value = new System.DateTime(System.DateTime.Now.Year, System.DateTime.Now.Month, System.DateTime.Now.Day, 23, 59, 0, 0);
            // 
            // label1
            // 
            resources.ApplyResources(this.label1, "label1");
            this.label1.BackColor = System.Drawing.Color.Transparent;
            this.label1.ForeColor = System.Drawing.Color.MidnightBlue;
            this.label1.Name = "label1";
            // 
            // lblThrottleVale
            // 
            resources.ApplyResources(this.lblThrottleVale, "lblThrottleVale");
            this.lblThrottleVale.ForeColor = System.Drawing.Color.MidnightBlue;
            this.lblThrottleVale.Name = "lblThrottleVale";
            // 
            // lblFrom
            // 
            resources.ApplyResources(this.lblFrom, "lblFrom");
            this.lblFrom.BackColor = System.Drawing.Color.Transparent;
            this.lblFrom.ForeColor = System.Drawing.Color.MidnightBlue;
            this.lblFrom.Name = "lblFrom";
            // 
            // gbInternalBandwidth
            // 
            this.gbInternalBandwidth.Controls.Add(this.nBandwidthvalue);
            this.gbInternalBandwidth.Controls.Add(this.lblBandwidth);
            this.gbInternalBandwidth.Controls.Add(this.cbUnit);
            this.gbInternalBandwidth.Controls.Add(this.lblUnit);
            resources.ApplyResources(this.gbInternalBandwidth, "gbInternalBandwidth");
            this.gbInternalBandwidth.ForeColor = System.Drawing.Color.MidnightBlue;
            this.gbInternalBandwidth.Name = "gbInternalBandwidth";
            this.gbInternalBandwidth.TabStop = false;
            // 
            // nBandwidthvalue
            // 
            resources.ApplyResources(this.nBandwidthvalue, "nBandwidthvalue");
            this.nBandwidthvalue.Maximum = new decimal(new int[] {
            1024,
            0,
            0,
            0});
            this.nBandwidthvalue.Name = "nBandwidthvalue";
            this.nBandwidthvalue.Value = new decimal(new int[] {
            1,
            0,
            0,
            0});
            this.nBandwidthvalue.ValueChanged += new System.EventHandler(this.nBandwidthvalue_ValueChanged);
            // 
            // lblBandwidth
            // 
            resources.ApplyResources(this.lblBandwidth, "lblBandwidth");
            this.lblBandwidth.ForeColor = System.Drawing.Color.MidnightBlue;
            this.lblBandwidth.Name = "lblBandwidth";
            // 
            // cbUnit
            // 
            this.cbUnit.FormattingEnabled = true;
            this.cbUnit.Items.AddRange(new object[] {
            resources.GetString("cbUnit.Items"),
            resources.GetString("cbUnit.Items1")});
            resources.ApplyResources(this.cbUnit, "cbUnit");
            this.cbUnit.Name = "cbUnit";
            // 
            // lblUnit
            // 
            resources.ApplyResources(this.lblUnit, "lblUnit");
            this.lblUnit.Name = "lblUnit";
            // 
            // SysdgvBandwidth
            // 
            this.SysdgvBandwidth.AllowUserToAddRows = false;
            this.SysdgvBandwidth.AutoSizeColumnsMode = System.Windows.Forms.DataGridViewAutoSizeColumnsMode.Fill;
            this.SysdgvBandwidth.BackgroundColor = System.Drawing.Color.White;
            this.SysdgvBandwidth.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            this.SysdgvBandwidth.Columns.AddRange(new System.Windows.Forms.DataGridViewColumn[] {
            this.cFrom,
            this.cTo,
            this.cBandwidth});
            resources.ApplyResources(this.SysdgvBandwidth, "SysdgvBandwidth");
            this.SysdgvBandwidth.GridColor = System.Drawing.Color.DimGray;
            this.SysdgvBandwidth.Name = "SysdgvBandwidth";
            this.SysdgvBandwidth.ReadOnly = true;
            this.SysdgvBandwidth.RowHeadersVisible = false;
            this.SysdgvBandwidth.SelectionMode = System.Windows.Forms.DataGridViewSelectionMode.FullRowSelect;
            this.SysdgvBandwidth.CellContentClick += new System.Windows.Forms.DataGridViewCellEventHandler(this.SysdgvBandwidth_CellContentClick);
            // 
            // cFrom
            // 
            resources.ApplyResources(this.cFrom, "cFrom");
            this.cFrom.Name = "cFrom";
            this.cFrom.ReadOnly = true;
            // 
            // cTo
            // 
            resources.ApplyResources(this.cTo, "cTo");
            this.cTo.Name = "cTo";
            this.cTo.ReadOnly = true;
            // 
            // cBandwidth
            // 
            resources.ApplyResources(this.cBandwidth, "cBandwidth");
            this.cBandwidth.Name = "cBandwidth";
            this.cBandwidth.ReadOnly = true;
            // 
            // panelSeperator
            // 
            this.panelSeperator.BackgroundImage = global::GMailBackup.Properties.Resources.sectionheader;
            resources.ApplyResources(this.panelSeperator, "panelSeperator");
            this.panelSeperator.Name = "panelSeperator";
            // 
            // pnlThrotlingHeader
            // 
            this.pnlThrotlingHeader.BackgroundImage = global::GMailBackup.Properties.Resources.back3;
            this.pnlThrotlingHeader.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.pnlThrotlingHeader.Controls.Add(this.lblHeading);
            resources.ApplyResources(this.pnlThrotlingHeader, "pnlThrotlingHeader");
            this.pnlThrotlingHeader.Name = "pnlThrotlingHeader";
            this.pnlThrotlingHeader.Paint += new System.Windows.Forms.PaintEventHandler(this.pnlThrotlingHeader_Paint);
            this.pnlThrotlingHeader.MouseDown += new System.Windows.Forms.MouseEventHandler(this.Form1_MouseDown);
            // 
            // lblHeading
            // 
            resources.ApplyResources(this.lblHeading, "lblHeading");
            this.lblHeading.BackColor = System.Drawing.Color.Transparent;
            this.lblHeading.ForeColor = System.Drawing.Color.White;
            this.lblHeading.Name = "lblHeading";
            // 
            // ThrottleValue
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.tableLayoutPanel1);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.IsMdiContainer = true;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "ThrottleValue";
            this.Load += new System.EventHandler(this.ThrottleValue_Load);
            this.FormClosed += new System.Windows.Forms.FormClosedEventHandler(this.ThrottleValue_FormClosed);
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.ThrottleValue_FormClosing);
            this.tableLayoutPanel1.ResumeLayout(false);
            this.panelFooter.ResumeLayout(false);
            this.groupBox1.ResumeLayout(false);
            this.groupBox1.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.nThrotlevalue)).EndInit();
            this.gbInternalBandwidth.ResumeLayout(false);
            this.gbInternalBandwidth.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.nBandwidthvalue)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.SysdgvBandwidth)).EndInit();
            this.pnlThrotlingHeader.ResumeLayout(false);
            this.pnlThrotlingHeader.PerformLayout();
            this.ResumeLayout(false);

        }

        #endregion
    }
}
