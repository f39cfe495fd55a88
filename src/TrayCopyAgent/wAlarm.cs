using System;
using System.Drawing;
using System.Windows.Forms;

namespace TrayCopyAgent
{
    /// <summary>
    /// Free-space alarm window. It is created hidden on the UI thread and shown by wf_show, which
    /// the worker's callback calls from the worker's thread.
    /// </summary>
    class wAlarm : Form
    {
        private Label labelAlarm;
        private Button buttonOK;

        public wAlarm()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Safe from any thread once the handle exists: the window is shown on its own UI thread.
        /// </summary>
        public void wf_show()
        {
            BeginInvoke((MethodInvoker)delegate
            {
                TopMost = true;
                Show();
                Activate();
            });
        }

        private void buttonOK_Click(object sender, EventArgs e)
        {
            Hide();
        }

        // Closing by the user only hides the window, so it can be shown again.
        private void wAlarm_FormClosing(object sender, FormClosingEventArgs e)
        {
            if (e.CloseReason == CloseReason.UserClosing)
            {
                e.Cancel = true;
                Hide();
            }
        }

        private void InitializeComponent()
        {
            labelAlarm = new Label();
            buttonOK = new Button();
            SuspendLayout();
            // 
            // labelAlarm
            // 
            labelAlarm.Font = new Font("Arial", 12F, FontStyle.Bold, GraphicsUnit.Point, 0);
            labelAlarm.ForeColor = Color.White;
            labelAlarm.BackColor = Color.Red;
            labelAlarm.Location = new Point(12, 12);
            labelAlarm.Name = "labelAlarm";
            labelAlarm.Size = new Size(376, 90);
            labelAlarm.TabIndex = 0;
            labelAlarm.Text = "COPY FAILED\n\nThe target store has no room left for the recording.\nPlease free space on the target drive.";
            labelAlarm.TextAlign = ContentAlignment.MiddleCenter;
            // 
            // buttonOK
            // 
            buttonOK.Location = new Point(162, 112);
            buttonOK.Name = "buttonOK";
            buttonOK.Size = new Size(75, 23);
            buttonOK.TabIndex = 1;
            buttonOK.Text = "OK";
            buttonOK.UseVisualStyleBackColor = true;
            buttonOK.Click += new EventHandler(buttonOK_Click);
            // 
            // wAlarm
            // 
            ClientSize = new Size(400, 147);
            Controls.Add(buttonOK);
            Controls.Add(labelAlarm);
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = false;
            MinimizeBox = false;
            Name = "wAlarm";
            ShowInTaskbar = false;
            StartPosition = FormStartPosition.CenterScreen;
            Text = "Copy Agent :: FREE SPACE ALARM";
            FormClosing += new FormClosingEventHandler(wAlarm_FormClosing);
            ResumeLayout(false);
        }
    }
}
