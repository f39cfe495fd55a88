/*
 * Fills an Options object into the dialog's controls and, on OK, writes the controls back into
 * that same object. The constructor clamps each stored number into its spin box's range before
 * showing it. OK also makes or removes a "____TCA.RUN" marker in the monitored folder so that it
 * matches the auto-run box. The two Browse buttons share one folder picker that starts from the
 * current text and writes back only a confirmed choice.
 */
using System;
using System.Drawing;
using System.IO;
using System.Windows.Forms;

namespace TrayCopyAgent
{
    /// <summary>
    /// Settings dialog. OK writes the controls into the Options it was given and sets bUpdated;
    /// the caller then saves them and hands them to the worker. Cancel leaves them untouched.
    /// </summary>
    internal class Configure : Form
    {
        /// <summary>
        /// The caller's own Options instance, not a copy, so OK changes it in place and the caller
        /// sees the new values without reading them back.
        /// </summary>
        private Options m_options;
        /// <summary>
        /// Stays false on Cancel or the close box, and also if the marker step in buttonOK_Click
        /// throws before the flag is set.
        /// </summary>
        private bool ib_updated = false;

        private Label labelMonitorFolder;
        private TextBox textMonitorFolder;
        private Button buttonBrowseMonitor;
        private Label labelTargetFolder;
        private TextBox textTargetFolder;
        private Button buttonBrowseTarget;
        private CheckBox checkMp4;
        private CheckBox checkMpg;
        private CheckBox checkSubfolders;
        private CheckBox checkTranscode;
        private CheckBox checkBatch;
        private Label labelBatchSize;
        private NumericUpDown numericBatchSize;
        private Label labelHwAssist;
        private ComboBox comboHwAssist;
        private CheckBox checkH265;
        private Label labelResolution;
        private NumericUpDown numericResolution;
        private Label labelQuality;
        private NumericUpDown numericQuality;
        private CheckBox checkDeleteOnFinish;
        private CheckBox checkAutoRun;
        private CheckBox checkAlarmFreeSpace;
        private CheckBox checkLogEnable;
        private CheckBox checkLogAll;
        private Button buttonOK;
        private Button buttonCancel;

        /// <summary>
        /// bRemote adds " :: REMOTE" to the window title, as in AboutBox.
        /// </summary>
        public Configure(CopyWorker aWorker, Options aOptions, bool bRemote, bool bReserved)
        {
            m_options = aOptions;
            // Must run before the controls are filled, since it creates them and sets the spin box
            // limits that the clamping below reads.
            InitializeComponent();

            // Appended after InitializeComponent, which sets the base title.
            if (bRemote)
                Text = Text + " :: REMOTE";

            textMonitorFolder.Text = m_options.gs_monitorFolder;
            textTargetFolder.Text = m_options.gs_targetFolder;
            checkMp4.Checked = m_options.gb_monitor_mp4;
            checkMpg.Checked = m_options.gb_monitor_mpg;
            checkSubfolders.Checked = m_options.gb_monitor_subfolders;
            checkTranscode.Checked = m_options.gb_mode_transcode;
            checkBatch.Checked = m_options.gb_mode_batch;
            // A NumericUpDown throws when Value is set outside Minimum..Maximum, so the stored
            // number is clamped first: a batch size of 0 shows as 1, and 5000 shows as 1000.
            numericBatchSize.Value = Math.Min(numericBatchSize.Maximum, Math.Max(numericBatchSize.Minimum, m_options.gi_batchSize));
            // Set as free text rather than by selecting an item, so a stored value other than AUTO
            // or NONE is still shown and saved back unchanged.
            comboHwAssist.Text = m_options.gs_enc_hwassist;
            checkH265.Checked = m_options.gb_enc_h265;
            // Height is clamped to 0..4320 and quality to 0..51, so a stored quality of 60 shows,
            // and is saved on OK, as 51.
            numericResolution.Value = Math.Min(numericResolution.Maximum, Math.Max(numericResolution.Minimum, m_options.gi_enc_res));
            numericQuality.Value = Math.Min(numericQuality.Maximum, Math.Max(numericQuality.Minimum, m_options.gi_enc_quality));
            checkDeleteOnFinish.Checked = m_options.gb_action_deleteOnFinish;
            checkAutoRun.Checked = m_options.gb_mode_autoRun;
            checkAlarmFreeSpace.Checked = m_options.gb_alarm_freeSpace;
            checkLogEnable.Checked = m_options.gb_log_enable;
            checkLogAll.Checked = m_options.gb_log_all;
        }

        /// <summary>
        /// True once OK has written the settings.
        /// </summary>
        public bool bUpdated
        {
            get { return ib_updated; }
        }

        private void buttonOK_Click(object sender, EventArgs e)
        {
            // The options are written before the marker step so that it uses the folder and
            // auto-run choice just entered.
            m_options.gs_monitorFolder = textMonitorFolder.Text;
            m_options.gs_targetFolder = textTargetFolder.Text;
            m_options.gb_monitor_mp4 = checkMp4.Checked;
            m_options.gb_monitor_mpg = checkMpg.Checked;
            m_options.gb_monitor_subfolders = checkSubfolders.Checked;
            m_options.gb_mode_transcode = checkTranscode.Checked;
            m_options.gb_mode_batch = checkBatch.Checked;
            // The spin boxes have no decimal places, so the cast from decimal loses nothing.
            m_options.gi_batchSize = (int)numericBatchSize.Value;
            m_options.gs_enc_hwassist = comboHwAssist.Text;
            m_options.gb_enc_h265 = checkH265.Checked;
            m_options.gi_enc_res = (int)numericResolution.Value;
            m_options.gi_enc_quality = (int)numericQuality.Value;
            m_options.gb_action_deleteOnFinish = checkDeleteOnFinish.Checked;
            m_options.gb_mode_autoRun = checkAutoRun.Checked;
            m_options.gb_alarm_freeSpace = checkAlarmFreeSpace.Checked;
            m_options.gb_log_enable = checkLogEnable.Checked;
            m_options.gb_log_all = checkLogAll.Checked;

            // Auto-run is the marker file that ProcessIcon.Display looks for at start.
            if (Directory.Exists(m_options.gs_monitorFolder))
            {
                // Only reached when the entered folder exists. Otherwise the setting is saved but
                // no marker is written or removed.
                string ls_marker = Path.Combine(m_options.gs_monitorFolder, "____TCA.RUN");
                if (m_options.gb_mode_autoRun)
                    File.WriteAllText(ls_marker, "");
                else if (File.Exists(ls_marker))
                    File.Delete(ls_marker);
            }

            // Set only after the marker step has finished, so a file error thrown above leaves
            // bUpdated false.
            ib_updated = true;
            // ShowDialog returns this value to the caller.
            DialogResult = DialogResult.OK;
            Close();
        }

        private void buttonCancel_Click(object sender, EventArgs e)
        {
            DialogResult = DialogResult.Cancel;
            Close();
        }

        /// <summary>
        /// Starts the picker at the path already in the box and writes back only on OK, so
        /// cancelling the picker keeps the typed text.
        /// </summary>
        private void browseFolder(TextBox aText)
        {
            using (FolderBrowserDialog lx_dialog = new FolderBrowserDialog())
            {
                lx_dialog.SelectedPath = aText.Text;
                if (lx_dialog.ShowDialog(this) == DialogResult.OK)
                    aText.Text = lx_dialog.SelectedPath;
            }
        }

        private void buttonBrowseMonitor_Click(object sender, EventArgs e)
        {
            browseFolder(textMonitorFolder);
        }

        private void buttonBrowseTarget_Click(object sender, EventArgs e)
        {
            browseFolder(textTargetFolder);
        }

        /// <summary>
        /// Lays out the controls and sets the spin box ranges (batch 1..1000, height 0..4320,
        /// quality 0..51) that the constructor clamps against. OK and Cancel are also bound to
        /// Enter and Escape.
        /// </summary>
        private void InitializeComponent()
        {
            labelMonitorFolder = new Label();
            textMonitorFolder = new TextBox();
            buttonBrowseMonitor = new Button();
            labelTargetFolder = new Label();
            textTargetFolder = new TextBox();
            buttonBrowseTarget = new Button();
            checkMp4 = new CheckBox();
            checkMpg = new CheckBox();
            checkSubfolders = new CheckBox();
            checkTranscode = new CheckBox();
            checkBatch = new CheckBox();
            labelBatchSize = new Label();
            numericBatchSize = new NumericUpDown();
            labelHwAssist = new Label();
            comboHwAssist = new ComboBox();
            checkH265 = new CheckBox();
            labelResolution = new Label();
            numericResolution = new NumericUpDown();
            labelQuality = new Label();
            numericQuality = new NumericUpDown();
            checkDeleteOnFinish = new CheckBox();
            checkAutoRun = new CheckBox();
            checkAlarmFreeSpace = new CheckBox();
            checkLogEnable = new CheckBox();
            checkLogAll = new CheckBox();
            buttonOK = new Button();
            buttonCancel = new Button();
            ((System.ComponentModel.ISupportInitialize)numericBatchSize).BeginInit();
            ((System.ComponentModel.ISupportInitialize)numericResolution).BeginInit();
            ((System.ComponentModel.ISupportInitialize)numericQuality).BeginInit();
            SuspendLayout();
            // 
            // folders
            // 
            labelMonitorFolder.Location = new Point(12, 15);
            labelMonitorFolder.Size = new Size(110, 20);
            labelMonitorFolder.Text = "Monitored folder:";
            textMonitorFolder.Location = new Point(125, 12);
            textMonitorFolder.Name = "textMonitorFolder";
            textMonitorFolder.Size = new Size(330, 20);
            buttonBrowseMonitor.Location = new Point(461, 10);
            buttonBrowseMonitor.Name = "buttonBrowseMonitor";
            buttonBrowseMonitor.Size = new Size(75, 23);
            buttonBrowseMonitor.Text = "Browse...";
            buttonBrowseMonitor.Click += new EventHandler(buttonBrowseMonitor_Click);
            labelTargetFolder.Location = new Point(12, 45);
            labelTargetFolder.Size = new Size(110, 20);
            labelTargetFolder.Text = "Target folder:";
            textTargetFolder.Location = new Point(125, 42);
            textTargetFolder.Name = "textTargetFolder";
            textTargetFolder.Size = new Size(330, 20);
            buttonBrowseTarget.Location = new Point(461, 40);
            buttonBrowseTarget.Name = "buttonBrowseTarget";
            buttonBrowseTarget.Size = new Size(75, 23);
            buttonBrowseTarget.Text = "Browse...";
            buttonBrowseTarget.Click += new EventHandler(buttonBrowseTarget_Click);
            // 
            // monitored types
            // 
            checkMp4.Location = new Point(15, 75);
            checkMp4.Name = "checkMp4";
            checkMp4.Size = new Size(160, 22);
            checkMp4.Text = "Monitor .mp4";
            checkMpg.Location = new Point(15, 100);
            checkMpg.Name = "checkMpg";
            checkMpg.Size = new Size(160, 22);
            checkMpg.Text = "Monitor .mpg";
            checkSubfolders.Location = new Point(15, 125);
            checkSubfolders.Name = "checkSubfolders";
            checkSubfolders.Size = new Size(160, 22);
            checkSubfolders.Text = "Include subfolders";
            // 
            // mode
            // 
            checkTranscode.Location = new Point(15, 155);
            checkTranscode.Name = "checkTranscode";
            checkTranscode.Size = new Size(160, 22);
            checkTranscode.Text = "Transcode mode";
            checkBatch.Location = new Point(15, 180);
            checkBatch.Name = "checkBatch";
            checkBatch.Size = new Size(160, 22);
            checkBatch.Text = "Batch mode";
            labelBatchSize.Location = new Point(15, 208);
            labelBatchSize.Size = new Size(90, 20);
            labelBatchSize.Text = "Batch size:";
            numericBatchSize.Location = new Point(110, 206);
            numericBatchSize.Minimum = 1;
            numericBatchSize.Maximum = 1000;
            numericBatchSize.Name = "numericBatchSize";
            numericBatchSize.Size = new Size(65, 20);
            // 
            // encoder
            // 
            labelHwAssist.Location = new Point(200, 78);
            labelHwAssist.Size = new Size(150, 20);
            labelHwAssist.Text = "HW assist:";
            comboHwAssist.Items.AddRange(new object[] { "AUTO", "NONE" });
            comboHwAssist.Location = new Point(355, 75);
            comboHwAssist.Name = "comboHwAssist";
            comboHwAssist.Size = new Size(100, 21);
            checkH265.Location = new Point(200, 100);
            checkH265.Name = "checkH265";
            checkH265.Size = new Size(150, 22);
            checkH265.Text = "H.265 (else H.264)";
            labelResolution.Location = new Point(200, 128);
            labelResolution.Size = new Size(150, 20);
            labelResolution.Text = "Height (0 = source):";
            numericResolution.Location = new Point(355, 126);
            numericResolution.Maximum = 4320;
            numericResolution.Name = "numericResolution";
            numericResolution.Size = new Size(100, 20);
            labelQuality.Location = new Point(200, 156);
            labelQuality.Size = new Size(150, 20);
            labelQuality.Text = "Quality CRF (0 = default):";
            numericQuality.Location = new Point(355, 154);
            numericQuality.Maximum = 51;
            numericQuality.Name = "numericQuality";
            numericQuality.Size = new Size(100, 20);
            // 
            // actions
            // 
            checkDeleteOnFinish.Location = new Point(200, 180);
            checkDeleteOnFinish.Name = "checkDeleteOnFinish";
            checkDeleteOnFinish.Size = new Size(200, 22);
            checkDeleteOnFinish.Text = "Delete source when finished";
            checkAutoRun.Location = new Point(200, 205);
            checkAutoRun.Name = "checkAutoRun";
            checkAutoRun.Size = new Size(200, 22);
            checkAutoRun.Text = "Auto-run at start";
            checkAlarmFreeSpace.Location = new Point(15, 240);
            checkAlarmFreeSpace.Name = "checkAlarmFreeSpace";
            checkAlarmFreeSpace.Size = new Size(160, 22);
            checkAlarmFreeSpace.Text = "Free-space alarm";
            checkLogEnable.Location = new Point(200, 240);
            checkLogEnable.Name = "checkLogEnable";
            checkLogEnable.Size = new Size(150, 22);
            checkLogEnable.Text = "Enable event log";
            checkLogAll.Location = new Point(355, 240);
            checkLogAll.Name = "checkLogAll";
            checkLogAll.Size = new Size(100, 22);
            checkLogAll.Text = "Log all";
            // 
            // buttonOK, buttonCancel
            // 
            buttonOK.Location = new Point(380, 275);
            buttonOK.Name = "buttonOK";
            buttonOK.Size = new Size(75, 23);
            buttonOK.Text = "OK";
            buttonOK.Click += new EventHandler(buttonOK_Click);
            buttonCancel.Location = new Point(461, 275);
            buttonCancel.Name = "buttonCancel";
            buttonCancel.Size = new Size(75, 23);
            buttonCancel.Text = "Cancel";
            buttonCancel.Click += new EventHandler(buttonCancel_Click);
            // 
            // Configure
            // 
            AcceptButton = buttonOK;
            CancelButton = buttonCancel;
            ClientSize = new Size(548, 310);
            Controls.AddRange(new Control[] {
                labelMonitorFolder, textMonitorFolder, buttonBrowseMonitor,
                labelTargetFolder, textTargetFolder, buttonBrowseTarget,
                checkMp4, checkMpg, checkSubfolders, checkTranscode, checkBatch, labelBatchSize, numericBatchSize,
                labelHwAssist, comboHwAssist, checkH265, labelResolution, numericResolution, labelQuality, numericQuality,
                checkDeleteOnFinish, checkAutoRun, checkAlarmFreeSpace, checkLogEnable, checkLogAll,
                buttonOK, buttonCancel });
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = false;
            MinimizeBox = false;
            Name = "Configure";
            ShowInTaskbar = false;
            StartPosition = FormStartPosition.CenterScreen;
            Text = "Configure " + Options.productName;
            ((System.ComponentModel.ISupportInitialize)numericBatchSize).EndInit();
            ((System.ComponentModel.ISupportInitialize)numericResolution).EndInit();
            ((System.ComponentModel.ISupportInitialize)numericQuality).EndInit();
            ResumeLayout(false);
            PerformLayout();
        }
    }
}
