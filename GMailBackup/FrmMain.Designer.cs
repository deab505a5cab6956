namespace GMailBackup
{
    partial class FrmMain
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(FrmMain));
            this.tableLayoutPanel1 = new System.Windows.Forms.TableLayoutPanel();
            this.menuStrip_Main = new System.Windows.Forms.MenuStrip();
            this.fileToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.profileToolStripMenuItem1 = new System.Windows.Forms.ToolStripMenuItem();
            this.createToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.viewToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.backupToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.historyToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.exitToolStripMenuItem1 = new System.Windows.Forms.ToolStripMenuItem();
            this.optionsToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.preferencesToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.helpToolStripMenuItem1 = new System.Windows.Forms.ToolStripMenuItem();
            this.aboutUsToolStripMenuItem1 = new System.Windows.Forms.ToolStripMenuItem();
            this.supportToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.helpContentsToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStrip_Main = new System.Windows.Forms.ToolStrip();
            this.toolStripBtn_Backup = new System.Windows.Forms.ToolStripButton();
            this.toolStripButton_Home = new System.Windows.Forms.ToolStripButton();
            this.toolStripSeparator5 = new System.Windows.Forms.ToolStripSeparator();
            this.toolStripBtn_CreateProfile = new System.Windows.Forms.ToolStripButton();
            this.toolStripSeparator3 = new System.Windows.Forms.ToolStripSeparator();
            this.toolStripSeparator4 = new System.Windows.Forms.ToolStripSeparator();
            this.toolStripBtn_History = new System.Windows.Forms.ToolStripButton();
            this.toolStripSeparator1 = new System.Windows.Forms.ToolStripSeparator();
            this.toolStripBtn_Support = new System.Windows.Forms.ToolStripButton();
            this.toolStripSeparator2 = new System.Windows.Forms.ToolStripSeparator();
            this.toolStripSeparator6 = new System.Windows.Forms.ToolStripSeparator();
            this.toolStripButtonBuy = new System.Windows.Forms.ToolStripButton();
            this.toolStripSeparator7 = new System.Windows.Forms.ToolStripSeparator();
            this.toolStripBtn_Exit = new System.Windows.Forms.ToolStripButton();
            this.panel1 = new System.Windows.Forms.Panel();
            this.picHeader = new System.Windows.Forms.PictureBox();
            this.panelforUserControl = new System.Windows.Forms.Panel();
            this.btnStart = new System.Windows.Forms.Button();
            this.imageListObj = new System.Windows.Forms.ImageList(this.components);
            this.backgroundWorker = new System.ComponentModel.BackgroundWorker();
            this.tableLayoutPanel1.SuspendLayout();
            this.menuStrip_Main.SuspendLayout();
            this.toolStrip_Main.SuspendLayout();
            this.panel1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.picHeader)).BeginInit();
            this.panelforUserControl.SuspendLayout();
            this.SuspendLayout();
            // 
            // tableLayoutPanel1
            // 
            this.tableLayoutPanel1.BackColor = System.Drawing.Color.White;
            this.tableLayoutPanel1.CellBorderStyle = System.Windows.Forms.TableLayoutPanelCellBorderStyle.Inset;
            this.tableLayoutPanel1.ColumnCount = 1;
            this.tableLayoutPanel1.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.tableLayoutPanel1.Controls.Add(this.menuStrip_Main, 0, 0);
            this.tableLayoutPanel1.Controls.Add(this.toolStrip_Main, 0, 2);
            this.tableLayoutPanel1.Controls.Add(this.panel1, 0, 1);
            this.tableLayoutPanel1.Controls.Add(this.panelforUserControl, 0, 3);
            this.tableLayoutPanel1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.tableLayoutPanel1.Location = new System.Drawing.Point(0, 0);
            this.tableLayoutPanel1.Name = "tableLayoutPanel1";
            this.tableLayoutPanel1.RowCount = 4;
            this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 30F));
            this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 87F));
            this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 38F));
            this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.tableLayoutPanel1.Size = new System.Drawing.Size(964, 572);
            this.tableLayoutPanel1.TabIndex = 1;
            // 
            // menuStrip_Main
            // 
            this.menuStrip_Main.BackColor = System.Drawing.Color.Transparent;
            this.menuStrip_Main.Dock = System.Windows.Forms.DockStyle.Fill;
            this.menuStrip_Main.Font = new System.Drawing.Font("Verdana", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.menuStrip_Main.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.fileToolStripMenuItem,
            this.optionsToolStripMenuItem,
            this.helpToolStripMenuItem1});
            this.menuStrip_Main.Location = new System.Drawing.Point(2, 2);
            this.menuStrip_Main.Name = "menuStrip_Main";
            this.menuStrip_Main.Size = new System.Drawing.Size(960, 30);
            this.menuStrip_Main.TabIndex = 6;
            this.menuStrip_Main.Text = "menuStrip1";
            // 
            // fileToolStripMenuItem
            // 
            this.fileToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.profileToolStripMenuItem1,
            this.backupToolStripMenuItem,
            this.historyToolStripMenuItem,
            this.exitToolStripMenuItem1});
            this.fileToolStripMenuItem.Name = "fileToolStripMenuItem";
            this.fileToolStripMenuItem.Size = new System.Drawing.Size(40, 26);
            this.fileToolStripMenuItem.Text = "File";
            // 
            // profileToolStripMenuItem1
            // 
            this.profileToolStripMenuItem1.BackgroundImage = ((System.Drawing.Image)(resources.GetObject("profileToolStripMenuItem1.BackgroundImage")));
            this.profileToolStripMenuItem1.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.createToolStripMenuItem,
            this.viewToolStripMenuItem});
            this.profileToolStripMenuItem1.Image = ((System.Drawing.Image)(resources.GetObject("profileToolStripMenuItem1.Image")));
            this.profileToolStripMenuItem1.Name = "profileToolStripMenuItem1";
            this.profileToolStripMenuItem1.Size = new System.Drawing.Size(119, 22);
            this.profileToolStripMenuItem1.Text = "Profile";
            this.profileToolStripMenuItem1.Visible = false;
            this.profileToolStripMenuItem1.Click += new System.EventHandler(this.profileToolStripMenuItem1_Click);
            // 
            // createToolStripMenuItem
            // 
            this.createToolStripMenuItem.BackgroundImage = global::GMailBackup.Properties.Resources.back1;
            this.createToolStripMenuItem.Image = global::GMailBackup.Properties.Resources.create_profile1;
            this.createToolStripMenuItem.Name = "createToolStripMenuItem";
            this.createToolStripMenuItem.Size = new System.Drawing.Size(117, 22);
            this.createToolStripMenuItem.Text = "Create";
            this.createToolStripMenuItem.Click += new System.EventHandler(this.createToolStripMenuItem_Click);
            // 
            // viewToolStripMenuItem
            // 
            this.viewToolStripMenuItem.BackgroundImage = global::GMailBackup.Properties.Resources.back1;
            this.viewToolStripMenuItem.Image = global::GMailBackup.Properties.Resources.view_profile11;
            this.viewToolStripMenuItem.Name = "viewToolStripMenuItem";
            this.viewToolStripMenuItem.Size = new System.Drawing.Size(117, 22);
            this.viewToolStripMenuItem.Text = "View";
            this.viewToolStripMenuItem.Click += new System.EventHandler(this.viewToolStripMenuItem_Click);
            // 
            // backupToolStripMenuItem
            // 
            this.backupToolStripMenuItem.BackgroundImage = global::GMailBackup.Properties.Resources.back1;
            this.backupToolStripMenuItem.Image = global::GMailBackup.Properties.Resources.backup;
            this.backupToolStripMenuItem.Name = "backupToolStripMenuItem";
            this.backupToolStripMenuItem.Size = new System.Drawing.Size(119, 22);
            this.backupToolStripMenuItem.Text = "Backup";
            this.backupToolStripMenuItem.Click += new System.EventHandler(this.backupToolStripMenuItem_Click);
            // 
            // historyToolStripMenuItem
            // 
            this.historyToolStripMenuItem.BackgroundImage = global::GMailBackup.Properties.Resources.back1;
            this.historyToolStripMenuItem.Image = global::GMailBackup.Properties.Resources.history;
            this.historyToolStripMenuItem.Name = "historyToolStripMenuItem";
            this.historyToolStripMenuItem.Size = new System.Drawing.Size(119, 22);
            this.historyToolStripMenuItem.Text = "History";
            this.historyToolStripMenuItem.Visible = false;
            this.historyToolStripMenuItem.Click += new System.EventHandler(this.toolStripMenuItem2_Click);
            // 
            // exitToolStripMenuItem1
            // 
            this.exitToolStripMenuItem1.BackgroundImage = ((System.Drawing.Image)(resources.GetObject("exitToolStripMenuItem1.BackgroundImage")));
            this.exitToolStripMenuItem1.Image = global::GMailBackup.Properties.Resources.exit_icon;
            this.exitToolStripMenuItem1.Name = "exitToolStripMenuItem1";
            this.exitToolStripMenuItem1.Size = new System.Drawing.Size(119, 22);
            this.exitToolStripMenuItem1.Text = "Exit";
            this.exitToolStripMenuItem1.Click += new System.EventHandler(this.exitToolStripMenuItem1_Click);
            // 
            // optionsToolStripMenuItem
            // 
            this.optionsToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.preferencesToolStripMenuItem});
            this.optionsToolStripMenuItem.Name = "optionsToolStripMenuItem";
            this.optionsToolStripMenuItem.Size = new System.Drawing.Size(68, 26);
            this.optionsToolStripMenuItem.Text = "Options";
            this.optionsToolStripMenuItem.Visible = false;
            // 
            // preferencesToolStripMenuItem
            // 
            this.preferencesToolStripMenuItem.Image = global::GMailBackup.Properties.Resources.preferences;
            this.preferencesToolStripMenuItem.Name = "preferencesToolStripMenuItem";
            this.preferencesToolStripMenuItem.Size = new System.Drawing.Size(149, 22);
            this.preferencesToolStripMenuItem.Text = "Preferences";
            this.preferencesToolStripMenuItem.Click += new System.EventHandler(this.preferencesToolStripMenuItem_Click);
            // 
            // helpToolStripMenuItem1
            // 
            this.helpToolStripMenuItem1.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.aboutUsToolStripMenuItem1,
            this.supportToolStripMenuItem,
            this.helpContentsToolStripMenuItem});
            this.helpToolStripMenuItem1.Name = "helpToolStripMenuItem1";
            this.helpToolStripMenuItem1.Size = new System.Drawing.Size(47, 26);
            this.helpToolStripMenuItem1.Text = "Help";
            // 
            // aboutUsToolStripMenuItem1
            // 
            this.aboutUsToolStripMenuItem1.BackgroundImage = ((System.Drawing.Image)(resources.GetObject("aboutUsToolStripMenuItem1.BackgroundImage")));
            this.aboutUsToolStripMenuItem1.Image = global::GMailBackup.Properties.Resources.Abouts;
            this.aboutUsToolStripMenuItem1.Name = "aboutUsToolStripMenuItem1";
            this.aboutUsToolStripMenuItem1.Size = new System.Drawing.Size(164, 22);
            this.aboutUsToolStripMenuItem1.Text = "About Us";
            this.aboutUsToolStripMenuItem1.Click += new System.EventHandler(this.aboutUsToolStripMenuItem1_Click);
            // 
            // supportToolStripMenuItem
            // 
            this.supportToolStripMenuItem.BackgroundImage = ((System.Drawing.Image)(resources.GetObject("supportToolStripMenuItem.BackgroundImage")));
            this.supportToolStripMenuItem.Image = global::GMailBackup.Properties.Resources.support2;
            this.supportToolStripMenuItem.Name = "supportToolStripMenuItem";
            this.supportToolStripMenuItem.Size = new System.Drawing.Size(164, 22);
            this.supportToolStripMenuItem.Text = "Support";
            this.supportToolStripMenuItem.Click += new System.EventHandler(this.supportToolStripMenuItem_Click);
            // 
            // helpContentsToolStripMenuItem
            // 
            this.helpContentsToolStripMenuItem.BackgroundImage = global::GMailBackup.Properties.Resources.back1;
            this.helpContentsToolStripMenuItem.Image = global::GMailBackup.Properties.Resources.help_2;
            this.helpContentsToolStripMenuItem.Name = "helpContentsToolStripMenuItem";
            this.helpContentsToolStripMenuItem.Size = new System.Drawing.Size(164, 22);
            this.helpContentsToolStripMenuItem.Text = "Help Contents";
            this.helpContentsToolStripMenuItem.Click += new System.EventHandler(this.helpContentsToolStripMenuItem_Click);
            // 
            // toolStrip_Main
            // 
            this.toolStrip_Main.BackColor = System.Drawing.SystemColors.Control;
            this.toolStrip_Main.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Stretch;
            this.toolStrip_Main.Dock = System.Windows.Forms.DockStyle.Fill;
            this.toolStrip_Main.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.toolStripBtn_Backup,
            this.toolStripButton_Home,
            this.toolStripSeparator5,
            this.toolStripBtn_CreateProfile,
            this.toolStripSeparator3,
            this.toolStripSeparator4,
            this.toolStripBtn_History,
            this.toolStripSeparator1,
            this.toolStripBtn_Support,
            this.toolStripSeparator2,
            this.toolStripSeparator6,
            this.toolStripButtonBuy,
            this.toolStripSeparator7,
            this.toolStripBtn_Exit});
            this.toolStrip_Main.Location = new System.Drawing.Point(2, 123);
            this.toolStrip_Main.Name = "toolStrip_Main";
            this.toolStrip_Main.Size = new System.Drawing.Size(960, 38);
            this.toolStrip_Main.TabIndex = 12;
            this.toolStrip_Main.Text = "toolStrip1";
            // 
            // toolStripBtn_Backup
            // 
            this.toolStripBtn_Backup.Font = new System.Drawing.Font("Verdana", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.toolStripBtn_Backup.Image = global::GMailBackup.Properties.Resources.backup4;
            this.toolStripBtn_Backup.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.toolStripBtn_Backup.Name = "toolStripBtn_Backup";
            this.toolStripBtn_Backup.Size = new System.Drawing.Size(56, 35);
            this.toolStripBtn_Backup.Text = "Backup";
            this.toolStripBtn_Backup.TextImageRelation = System.Windows.Forms.TextImageRelation.ImageAboveText;
            this.toolStripBtn_Backup.Click += new System.EventHandler(this.toolStripBtn_Backup_Click);
            // 
            // toolStripButton_Home
            // 
            this.toolStripButton_Home.Enabled = false;
            this.toolStripButton_Home.Font = new System.Drawing.Font("Verdana", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.toolStripButton_Home.Image = ((System.Drawing.Image)(resources.GetObject("toolStripButton_Home.Image")));
            this.toolStripButton_Home.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.toolStripButton_Home.Name = "toolStripButton_Home";
            this.toolStripButton_Home.Size = new System.Drawing.Size(47, 35);
            this.toolStripButton_Home.Text = "Home";
            this.toolStripButton_Home.TextImageRelation = System.Windows.Forms.TextImageRelation.ImageAboveText;
            this.toolStripButton_Home.Visible = false;
            this.toolStripButton_Home.Click += new System.EventHandler(this.toolStripButton_Home_Click);
            // 
            // toolStripSeparator5
            // 
            this.toolStripSeparator5.Name = "toolStripSeparator5";
            this.toolStripSeparator5.Size = new System.Drawing.Size(6, 38);
            this.toolStripSeparator5.Visible = false;
            // 
            // toolStripBtn_CreateProfile
            // 
            this.toolStripBtn_CreateProfile.Font = new System.Drawing.Font("Verdana", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.toolStripBtn_CreateProfile.Image = ((System.Drawing.Image)(resources.GetObject("toolStripBtn_CreateProfile.Image")));
            this.toolStripBtn_CreateProfile.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.toolStripBtn_CreateProfile.Name = "toolStripBtn_CreateProfile";
            this.toolStripBtn_CreateProfile.Size = new System.Drawing.Size(50, 35);
            this.toolStripBtn_CreateProfile.Text = "Profile";
            this.toolStripBtn_CreateProfile.TextImageRelation = System.Windows.Forms.TextImageRelation.ImageAboveText;
            this.toolStripBtn_CreateProfile.Visible = false;
            this.toolStripBtn_CreateProfile.Click += new System.EventHandler(this.toolStripBtn_CreateProfile_Click);
            // 
            // toolStripSeparator3
            // 
            this.toolStripSeparator3.Name = "toolStripSeparator3";
            this.toolStripSeparator3.Size = new System.Drawing.Size(6, 38);
            this.toolStripSeparator3.Visible = false;
            // 
            // toolStripSeparator4
            // 
            this.toolStripSeparator4.Name = "toolStripSeparator4";
            this.toolStripSeparator4.Size = new System.Drawing.Size(6, 38);
            this.toolStripSeparator4.Visible = false;
            // 
            // toolStripBtn_History
            // 
            this.toolStripBtn_History.Font = new System.Drawing.Font("Verdana", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.toolStripBtn_History.Image = global::GMailBackup.Properties.Resources.history;
            this.toolStripBtn_History.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.toolStripBtn_History.Name = "toolStripBtn_History";
            this.toolStripBtn_History.Size = new System.Drawing.Size(55, 35);
            this.toolStripBtn_History.Text = "History";
            this.toolStripBtn_History.TextImageRelation = System.Windows.Forms.TextImageRelation.ImageAboveText;
            this.toolStripBtn_History.Visible = false;
            this.toolStripBtn_History.Click += new System.EventHandler(this.toolStripBtn_History_Click);
            // 
            // toolStripSeparator1
            // 
            this.toolStripSeparator1.Name = "toolStripSeparator1";
            this.toolStripSeparator1.Size = new System.Drawing.Size(6, 38);
            // 
            // toolStripBtn_Support
            // 
            this.toolStripBtn_Support.Font = new System.Drawing.Font("Verdana", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.toolStripBtn_Support.Image = global::GMailBackup.Properties.Resources.support2;
            this.toolStripBtn_Support.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.toolStripBtn_Support.Name = "toolStripBtn_Support";
            this.toolStripBtn_Support.Size = new System.Drawing.Size(61, 35);
            this.toolStripBtn_Support.Text = "Support";
            this.toolStripBtn_Support.TextImageRelation = System.Windows.Forms.TextImageRelation.ImageAboveText;
            this.toolStripBtn_Support.Click += new System.EventHandler(this.toolStripBtn_Support_Click);
            // 
            // toolStripSeparator2
            // 
            this.toolStripSeparator2.Name = "toolStripSeparator2";
            this.toolStripSeparator2.Size = new System.Drawing.Size(6, 38);
            // 
            // toolStripSeparator6
            // 
            this.toolStripSeparator6.Name = "toolStripSeparator6";
            this.toolStripSeparator6.Size = new System.Drawing.Size(6, 38);
            this.toolStripSeparator6.Visible = false;
            // 
            // toolStripButtonBuy
            // 
            this.toolStripButtonBuy.AutoSize = false;
            this.toolStripButtonBuy.Font = new System.Drawing.Font("Verdana", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.toolStripButtonBuy.Image = global::GMailBackup.Properties.Resources.Buy_Now;
            this.toolStripButtonBuy.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.toolStripButtonBuy.Name = "toolStripButtonBuy";
            this.toolStripButtonBuy.Size = new System.Drawing.Size(61, 41);
            this.toolStripButtonBuy.Text = "  Buy  ";
            this.toolStripButtonBuy.TextImageRelation = System.Windows.Forms.TextImageRelation.ImageAboveText;
            this.toolStripButtonBuy.Click += new System.EventHandler(this.toolStripButton1_Click);
            // 
            // toolStripSeparator7
            // 
            this.toolStripSeparator7.Name = "toolStripSeparator7";
            this.toolStripSeparator7.Size = new System.Drawing.Size(6, 38);
            // 
            // toolStripBtn_Exit
            // 
            this.toolStripBtn_Exit.AutoSize = false;
            this.toolStripBtn_Exit.Font = new System.Drawing.Font("Verdana", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.toolStripBtn_Exit.Image = global::GMailBackup.Properties.Resources.exit_icon;
            this.toolStripBtn_Exit.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.toolStripBtn_Exit.Name = "toolStripBtn_Exit";
            this.toolStripBtn_Exit.Size = new System.Drawing.Size(61, 41);
            this.toolStripBtn_Exit.Text = "Exit    ";
            this.toolStripBtn_Exit.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            this.toolStripBtn_Exit.TextImageRelation = System.Windows.Forms.TextImageRelation.ImageAboveText;
            this.toolStripBtn_Exit.Click += new System.EventHandler(this.toolStripBtn_Exit_Click);
            // 
            // panel1
            // 
            this.panel1.Controls.Add(this.picHeader);
            this.panel1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.panel1.Location = new System.Drawing.Point(2, 34);
            this.panel1.Margin = new System.Windows.Forms.Padding(0);
            this.panel1.Name = "panel1";
            this.panel1.Size = new System.Drawing.Size(960, 87);
            this.panel1.TabIndex = 13;
            // 
            // picHeader
            // 
            this.picHeader.BackColor = System.Drawing.Color.Transparent;
            this.picHeader.BackgroundImage = global::GMailBackup.Properties.Resources.Header_Image_For_SingleUser_BackUP;
            this.picHeader.Dock = System.Windows.Forms.DockStyle.Fill;
            this.picHeader.ErrorImage = null;
            this.picHeader.InitialImage = null;
            this.picHeader.Location = new System.Drawing.Point(0, 0);
            this.picHeader.Margin = new System.Windows.Forms.Padding(0);
            this.picHeader.Name = "picHeader";
            this.picHeader.Size = new System.Drawing.Size(960, 87);
            this.picHeader.SizeMode = System.Windows.Forms.PictureBoxSizeMode.AutoSize;
            this.picHeader.TabIndex = 12;
            this.picHeader.TabStop = false;
            this.picHeader.Click += new System.EventHandler(this.picHeader_Click);
            // 
            // panelforUserControl
            // 
            this.panelforUserControl.BackColor = System.Drawing.Color.Transparent;
            this.panelforUserControl.BackgroundImage = ((System.Drawing.Image)(resources.GetObject("panelforUserControl.BackgroundImage")));
            this.panelforUserControl.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Stretch;
            this.panelforUserControl.Controls.Add(this.btnStart);
            this.panelforUserControl.Dock = System.Windows.Forms.DockStyle.Fill;
            this.panelforUserControl.Location = new System.Drawing.Point(2, 163);
            this.panelforUserControl.Margin = new System.Windows.Forms.Padding(0);
            this.panelforUserControl.Name = "panelforUserControl";
            this.panelforUserControl.Size = new System.Drawing.Size(960, 407);
            this.panelforUserControl.TabIndex = 11;

            // 
            // btnStart
            // 
            this.btnStart.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.btnStart.BackColor = System.Drawing.Color.Azure;
            this.btnStart.FlatAppearance.BorderColor = System.Drawing.SystemColors.ActiveCaptionText;
            this.btnStart.FlatAppearance.MouseDownBackColor = System.Drawing.Color.FromArgb(((int)(((byte)(255)))), ((int)(((byte)(128)))), ((int)(((byte)(0)))));
            this.btnStart.FlatAppearance.MouseOverBackColor = System.Drawing.Color.FromArgb(((int)(((byte)(128)))), ((int)(((byte)(255)))), ((int)(((byte)(255)))));
            this.btnStart.FlatStyle = System.Windows.Forms.FlatStyle.Popup;
            this.btnStart.Font = new System.Drawing.Font("Verdana", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.btnStart.Location = new System.Drawing.Point(506, 464);
            this.btnStart.Margin = new System.Windows.Forms.Padding(0);
            this.btnStart.Name = "btnStart";
            this.btnStart.Size = new System.Drawing.Size(0, 0);
            this.btnStart.TabIndex = 0;
            this.btnStart.Text = "Start";
            this.btnStart.UseVisualStyleBackColor = true;
            this.btnStart.Visible = false;
            this.btnStart.Click += new System.EventHandler(this.btnStart_Click);
            // 
            // imageListObj
            // 
            this.imageListObj.TransparentColor = System.Drawing.Color.Transparent;
            // 
            // backgroundWorker
            // 
            this.backgroundWorker.WorkerSupportsCancellation = true;
            this.backgroundWorker.DoWork += new System.ComponentModel.DoWorkEventHandler(this.backgroundWorker_DoWork);
            // 
            // FrmMain
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.AutoSize = true;
            this.ClientSize = new System.Drawing.Size(964, 572);
            this.Controls.Add(this.tableLayoutPanel1);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.Name = CLASS_NAME;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Load += new System.EventHandler(this.FrmMain_Load);
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.FrmMain_FormClosing);
            this.tableLayoutPanel1.ResumeLayout(false);
            this.tableLayoutPanel1.PerformLayout();
            this.menuStrip_Main.ResumeLayout(false);
            this.menuStrip_Main.PerformLayout();
            this.toolStrip_Main.ResumeLayout(false);
            this.toolStrip_Main.PerformLayout();
            this.panel1.ResumeLayout(false);
            this.panel1.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.picHeader)).EndInit();
            this.panelforUserControl.ResumeLayout(false);
            this.ResumeLayout(false);

        }

        #endregion

        private System.Windows.Forms.TableLayoutPanel tableLayoutPanel1;
        internal System.Windows.Forms.MenuStrip menuStrip_Main;
        internal System.Windows.Forms.ToolStripMenuItem fileToolStripMenuItem;
        internal System.Windows.Forms.ToolStripMenuItem profileToolStripMenuItem1;
        internal System.Windows.Forms.ToolStripMenuItem exitToolStripMenuItem1;
        internal System.Windows.Forms.ToolStripMenuItem helpToolStripMenuItem1;
        internal System.Windows.Forms.ToolStripMenuItem aboutUsToolStripMenuItem1;
        internal System.Windows.Forms.ToolStripMenuItem supportToolStripMenuItem;
        internal System.Windows.Forms.Panel panelforUserControl;
        internal System.Windows.Forms.ToolStrip toolStrip_Main;
        internal System.Windows.Forms.ToolStripButton toolStripBtn_CreateProfile;
        internal System.Windows.Forms.ToolStripSeparator toolStripSeparator3;
        internal System.Windows.Forms.ToolStripButton toolStripBtn_Backup;
        internal System.Windows.Forms.ToolStripSeparator toolStripSeparator4;
        internal System.Windows.Forms.ToolStripButton toolStripBtn_History;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator1;
        internal System.Windows.Forms.ToolStripButton toolStripBtn_Support;
        internal System.Windows.Forms.ToolStripSeparator toolStripSeparator2;
        internal System.Windows.Forms.ToolStripButton toolStripBtn_Exit;
        private System.Windows.Forms.ToolStripMenuItem createToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem viewToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem backupToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem historyToolStripMenuItem;
        private System.Windows.Forms.ImageList imageListObj;
        private System.ComponentModel.BackgroundWorker backgroundWorker;
        internal System.Windows.Forms.ToolStripButton toolStripButton_Home;
        internal System.Windows.Forms.ToolStripSeparator toolStripSeparator5;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator6;
        internal System.Windows.Forms.ToolStripButton toolStripButtonBuy;
        private System.Windows.Forms.ToolStripMenuItem helpContentsToolStripMenuItem;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator7;
        private System.Windows.Forms.Button btnStart;
        private System.Windows.Forms.Panel panel1;
        private System.Windows.Forms.PictureBox picHeader;
        internal System.Windows.Forms.ToolStripMenuItem optionsToolStripMenuItem;
        internal System.Windows.Forms.ToolStripMenuItem preferencesToolStripMenuItem;
    }
  
}
