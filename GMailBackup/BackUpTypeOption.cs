/*
 * A fixed-size dialog that asks the user to pick multi-user or single-user backup, with multi-user
 * checked at start. When OK is clicked, btnOK_Click gets the checked radio button from
 * GetSelectedRadionButton and passes it to every handler on OnAdvaceTypeRecoverClick. Only then
 * does it set DialogResult to OK and close the form. Handlers therefore need to be attached before
 * the dialog is shown.
 */
namespace GMailBackup
{
    using System;
    using System.ComponentModel;
    using System.Drawing;
    using System.Runtime.CompilerServices;
    using System.Windows.Forms;

    public class BackUpTypeOption : Form
    {
        /// <summary>
        /// Holds the OnAdvaceTypeRecoverClick handlers; it is null while none are attached, which
        /// btnOK_Click checks for.
        /// </summary>
        private OnAdvanceTypeOptionBtnClick advanceTypeRecoverClick;
        private IContainer components = null;
        private Button btnOK;
        private Panel BottomPanel;
        private ToolTip recoverbtnToolTip;
        private TableLayoutPanel tableLayoutPanel1;
        private Panel TopPanel;
        internal RadioButton rbMultiUser;
        internal RadioButton rbSingleUser;
        private Panel panel1;

        public event OnAdvanceTypeOptionBtnClick OnAdvaceTypeRecoverClick
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            add
            {
                // The loop builds the combined delegate from a snapshot and stores it only if the
                // field still holds that snapshot. If another thread changed the field in between,
                // it retries, so no concurrent subscription is lost.
                OnAdvanceTypeOptionBtnClick onAdvaceTypeRecoverClick = advanceTypeRecoverClick;
                OnAdvanceTypeOptionBtnClick o;
                do
                {
                    o = onAdvaceTypeRecoverClick;
                    OnAdvanceTypeOptionBtnClick t = (OnAdvanceTypeOptionBtnClick) Delegate.Combine(o, value);
                    onAdvaceTypeRecoverClick = System.Threading.Interlocked.CompareExchange(ref advanceTypeRecoverClick, t, o);
                }
                while (onAdvaceTypeRecoverClick != o);
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            remove
            {
                // Uses the same retry loop as add. Removing a handler that was never attached
                // leaves the list unchanged.
                OnAdvanceTypeOptionBtnClick onAdvaceTypeRecoverClick = advanceTypeRecoverClick;
                OnAdvanceTypeOptionBtnClick o;
                do
                {
                    o = onAdvaceTypeRecoverClick;
                    OnAdvanceTypeOptionBtnClick t = (OnAdvanceTypeOptionBtnClick)Delegate.Remove(o, value);
                    onAdvaceTypeRecoverClick = System.Threading.Interlocked.CompareExchange(ref advanceTypeRecoverClick, t, o);
                }
                while (onAdvaceTypeRecoverClick != o);
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public BackUpTypeOption()
        {
            this.InitializeComponent();
        }

        /// <summary>
        /// Checks multi-user first. It returns null when neither button is checked, so handlers
        /// must accept null.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public RadioButton GetSelectedRadionButton()
        {
            if (this.rbMultiUser.Checked)
            {
                return this.rbMultiUser;
            }
            if (this.rbSingleUser.Checked)
            {
                return this.rbSingleUser;
            }
            return null;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void btnOK_Click(object sender, EventArgs e)
        {
            RadioButton rb = null;
            rb = this.GetSelectedRadionButton();
            // Without this check, clicking OK with no subscriber would throw a
            // NullReferenceException.
            if (this.advanceTypeRecoverClick != null)
            {
                this.advanceTypeRecoverClick(rb);
            }
            // Handlers run before DialogResult is set, so they see the dialog still open.
            base.DialogResult = DialogResult.OK;
            base.Close();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void BackUpTypeOption_FormClosed(object sender, FormClosedEventArgs e)
        {
            base.Close();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void BackUpTypeOption_Load(object sender, EventArgs e)
        {
        }

        /// <summary>
        /// components owns the tooltip, so disposing it releases that tooltip along with the form.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        protected override void Dispose(bool disposing)
        {
            if (disposing && (this.components != null))
            {
                this.components.Dispose();
            }
            base.Dispose(disposing);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void InitializeComponent()
        {
            this.components = new Container();
            ComponentResourceManager manager = new ComponentResourceManager(typeof(BackUpTypeOption));
            this.panel1 = new Panel();
            this.tableLayoutPanel1 = new TableLayoutPanel();
            this.recoverbtnToolTip = new ToolTip(this.components);
            this.BottomPanel = new Panel();
            this.btnOK = new Button();
            this.TopPanel = new Panel();
            this.lblSecondMultiUser = new Label();
            this.lblFirstMultuser = new Label();
            this.lblSingleUserInfo = new Label();
            this.rbSingleUser = new RadioButton();
            this.rbMultiUser = new RadioButton();
            this.panel1.SuspendLayout();
            this.tableLayoutPanel1.SuspendLayout();
            this.BottomPanel.SuspendLayout();
            this.TopPanel.SuspendLayout();
            base.SuspendLayout();
            this.panel1.Controls.Add(this.TopPanel);
            this.panel1.Dock = DockStyle.Fill;
            this.panel1.Location = new Point(0, 0);
            this.panel1.Margin = new Padding(0);
            this.panel1.Name = "panel1";
            this.panel1.Size = new Size(500, 0x6d);
            this.panel1.TabIndex = 1;
            this.tableLayoutPanel1.ColumnCount = 1;
            this.tableLayoutPanel1.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 50f));
            this.tableLayoutPanel1.Controls.Add(this.BottomPanel, 0, 1);
            this.tableLayoutPanel1.Controls.Add(this.panel1, 0, 0);
            this.tableLayoutPanel1.Dock = DockStyle.Fill;
            this.tableLayoutPanel1.Location = new Point(0, 0);
            this.tableLayoutPanel1.Name = "tableLayoutPanel1";
            this.tableLayoutPanel1.RowCount = 2;
            this.tableLayoutPanel1.RowStyles.Add(new RowStyle(SizeType.Percent, 78.57143f));
            this.tableLayoutPanel1.RowStyles.Add(new RowStyle(SizeType.Percent, 21.42857f));
            this.tableLayoutPanel1.RowStyles.Add(new RowStyle(SizeType.Absolute, 20f));
            this.tableLayoutPanel1.RowStyles.Add(new RowStyle(SizeType.Absolute, 20f));
            this.tableLayoutPanel1.Size = new Size(500, 140);
            this.tableLayoutPanel1.TabIndex = 2;
            this.BottomPanel.AutoSize = true;
            this.BottomPanel.BackgroundImage = Properties.Resources.back3;
            this.BottomPanel.Controls.Add(this.btnOK);
            this.BottomPanel.Dock = DockStyle.Fill;
            this.BottomPanel.Location = new Point(0, 0x6d);
            this.BottomPanel.Margin = new Padding(0);
            this.BottomPanel.Name = "BottomPanel";
            this.BottomPanel.Size = new Size(500, 0x1f);
            this.BottomPanel.TabIndex = 0;
            this.btnOK.BackColor = Color.Transparent;
            this.btnOK.Font = new Font("Verdana", 8.25f, FontStyle.Bold, GraphicsUnit.Point, 0);
            this.btnOK.Location = new Point(0xc5, 2);
            this.btnOK.Margin = new Padding(0);
            this.btnOK.Name = "btnOK";
            this.btnOK.Size = new Size(0x54, 0x1b);
            this.btnOK.TabIndex = 0;
            this.btnOK.Text = "OK";
            this.btnOK.UseVisualStyleBackColor = false;
            this.btnOK.Click += new EventHandler(this.btnOK_Click);
            this.TopPanel.BackgroundImage = Properties.Resources.back1;
            this.TopPanel.Controls.Add(this.lblSecondMultiUser);
            this.TopPanel.Controls.Add(this.lblFirstMultuser);
            this.TopPanel.Controls.Add(this.lblSingleUserInfo);
            this.TopPanel.Controls.Add(this.rbSingleUser);
            this.TopPanel.Controls.Add(this.rbMultiUser);
            this.TopPanel.Dock = DockStyle.Fill;
            this.TopPanel.Location = new Point(0, 0);
            this.TopPanel.Margin = new Padding(0);
            this.TopPanel.Name = "TopPanel";
            this.TopPanel.Size = new Size(500, 0x6d);
            this.TopPanel.TabIndex = 7;
            this.lblSecondMultiUser.AutoSize = true;
            this.lblSecondMultiUser.BackColor = Color.Transparent;
            this.lblSecondMultiUser.Font = new Font("Verdana", 8.25f, FontStyle.Regular, GraphicsUnit.Point, 0);
            this.lblSecondMultiUser.ForeColor = Color.Red;
            this.lblSecondMultiUser.Location = new Point(0x13d, 0x47);
            this.lblSecondMultiUser.Name = "lblSecondMultiUser";
            this.lblSecondMultiUser.Size = new Size(0, 13);
            this.lblSecondMultiUser.TabIndex = 4;
            this.lblFirstMultuser.AutoSize = true;
            this.lblFirstMultuser.BackColor = Color.Transparent;
            this.lblFirstMultuser.Font = new Font("Verdana", 8.25f, FontStyle.Italic, GraphicsUnit.Point, 0);
            this.lblFirstMultuser.ForeColor = Color.Blue;
            this.lblFirstMultuser.Location = new Point(30, 0x4d);
            this.lblFirstMultuser.Name = "lblFirstMultuser";
            this.lblFirstMultuser.Size = new Size(0x126, 13);
            this.lblFirstMultuser.TabIndex = 3;
            this.lblFirstMultuser.Text = "(Use this option to backup mutiple user accounts.)";
            this.lblSingleUserInfo.AutoSize = true;
            this.lblSingleUserInfo.BackColor = Color.Transparent;
            this.lblSingleUserInfo.Font = new Font("Verdana", 8.25f, FontStyle.Italic, GraphicsUnit.Point, 0);
            this.lblSingleUserInfo.ForeColor = Color.Blue;
            this.lblSingleUserInfo.Location = new Point(30, 0x1f);
            this.lblSingleUserInfo.Name = "lblSingleUserInfo";
            this.lblSingleUserInfo.Size = new Size(0x133, 13);
            this.lblSingleUserInfo.TabIndex = 2;
            this.lblSingleUserInfo.Text = "(Use this option to backup single user account only.)";
            this.rbSingleUser.AutoSize = true;
            this.rbSingleUser.BackColor = Color.Transparent;
            this.rbSingleUser.Font = new Font("Verdana", 8.25f, FontStyle.Bold, GraphicsUnit.Point, 0);
            this.rbSingleUser.Location = new Point(0x13, 13);
            this.rbSingleUser.Name = "rbSingleUser";
            this.rbSingleUser.Size = new Size(0x97, 17);
            this.rbSingleUser.TabIndex = 1;
            this.rbSingleUser.Text = "Single User BackUp";
            this.rbSingleUser.UseVisualStyleBackColor = false;
            this.rbMultiUser.AutoSize = true;
            this.rbMultiUser.BackColor = Color.Transparent;
            this.rbMultiUser.Checked = true;
            this.rbMultiUser.Font = new Font("Verdana", 8.25f, FontStyle.Bold, GraphicsUnit.Point, 0);
            this.rbMultiUser.Location = new Point(0x13, 0x3a);
            this.rbMultiUser.Name = "rbMultiUser";
            this.rbMultiUser.Size = new Size(0x8e, 17);
            this.rbMultiUser.TabIndex = 0;
            this.rbMultiUser.TabStop = true;
            this.rbMultiUser.Text = "Multi User BackUp";
            this.rbMultiUser.UseVisualStyleBackColor = false;
            this.rbMultiUser.CheckedChanged += new EventHandler(this.rbMultiUser_CheckedChanged);
            base.AutoScaleDimensions = new SizeF(7f, 13f);
            base.AutoScaleMode = AutoScaleMode.Font;
            base.ClientSize = new Size(500, 140);
            base.Controls.Add(this.tableLayoutPanel1);
            this.Font = new Font("Verdana", 8.25f, FontStyle.Regular, GraphicsUnit.Point, 0);
            base.FormBorderStyle = FormBorderStyle.FixedDialog;
            base.Icon = (Icon) manager.GetObject("$this.Icon");
            base.MaximizeBox = false;
            base.MinimizeBox = false;
            base.Name = "BackUpTypeOption";
            base.StartPosition = FormStartPosition.CenterScreen;
            this.Text = "Select BackUp Type";
            base.Load += new EventHandler(this.BackUpTypeOption_Load);
            base.FormClosed += new FormClosedEventHandler(this.BackUpTypeOption_FormClosed);
            this.panel1.ResumeLayout(false);
            this.tableLayoutPanel1.ResumeLayout(false);
            this.tableLayoutPanel1.PerformLayout();
            this.BottomPanel.ResumeLayout(false);
            this.TopPanel.ResumeLayout(false);
            this.TopPanel.PerformLayout();
            base.ResumeLayout(false);
        }

        /// <summary>
        /// Subscribed in InitializeComponent but does nothing; the choice is read only when OK is
        /// clicked.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void rbMultiUser_CheckedChanged(object sender, EventArgs e)
        {
        }

        private Label lblSecondMultiUser;
        private Label lblFirstMultuser;
        private Label lblSingleUserInfo;

        /// <summary>
        /// rb is the checked radio button, or null when neither is checked.
        /// </summary>
        public delegate void OnAdvanceTypeOptionBtnClick(RadioButton rb);
    }
}
