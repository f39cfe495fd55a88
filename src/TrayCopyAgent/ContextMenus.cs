/*
 * Builds the tray icon's right-click menu and turns each choice into a call on a CopyWorker,
 * swapping the tray icon to match the requested state. Create must run before any item can be
 * clicked, since it stores the options, icon, worker and remote flag that every handler uses.
 * Configure and About open modal dialogs, each guarded by a flag so a second copy is not opened
 * while one is showing. Show Status does nothing while configuration is open. Exit asks for
 * confirmation, with a stronger warning when remote, then closes the worker before ending the
 * application.
 */
using System;
using System.Windows.Forms;

namespace TrayCopyAgent
{
    class ContextMenus
    {
        /// <summary>
        /// Set only while the matching dialog is showing, and cleared once it has been closed and
        /// disposed.
        /// </summary>
        bool isAboutLoaded = false;
        bool isConfigLoaded = false;

        private Options m_options;
        private System.Windows.Forms.NotifyIcon m_icon;
        private CopyWorker m_worker;

        /// <summary>
        /// Passed on to the About and Configure dialogs, and selects which exit prompt is shown.
        /// </summary>
        private bool m_bRemote;

        public ContextMenus()
        {
        }

        // PUBLIC FUNCTION Create
        // Create the context memu for CopyAgent
        public ContextMenuStrip Create(Options aOptions, NotifyIcon aIcon, CopyWorker aWorker, bool bRemote)
        {
            m_options = aOptions;
            m_icon = aIcon;
            m_worker = aWorker;
            m_bRemote = bRemote;

            // Items appear in the order added: Run, Show Status, Pause and Stop, Configure, About,
            // Exit, with a separator after each group.
            ContextMenuStrip contextMenuStrip = new ContextMenuStrip();

            // Run
            ToolStripMenuItem runMenuItem = new ToolStripMenuItem();
            runMenuItem.Text = "Run";
            runMenuItem.Click += this.Run_Click;
            runMenuItem.Image = Properties.Resources.CopyRun_48px;
            contextMenuStrip.Items.Add(runMenuItem);

            ToolStripSeparator runSep = new ToolStripSeparator();
            contextMenuStrip.Items.Add(runSep);

            // Show
            ToolStripMenuItem showMenuItem = new ToolStripMenuItem();
            showMenuItem.Text = "Show Status";
            showMenuItem.Click += this.ShowStatus_Click;
            showMenuItem.Image = Properties.Resources.Configure_32px;
            contextMenuStrip.Items.Add(showMenuItem);

            ToolStripSeparator showSep = new ToolStripSeparator();
            contextMenuStrip.Items.Add(showSep);
 

            // Pause 
            ToolStripMenuItem pauseMenuItem = new ToolStripMenuItem();
            pauseMenuItem.Text = "Pause";
            pauseMenuItem.Click += this.Pause_Click;
            pauseMenuItem.Image = Properties.Resources.CopyPause_32px;
            contextMenuStrip.Items.Add(pauseMenuItem);

            // Stop
            ToolStripMenuItem stopMenuItem = new ToolStripMenuItem();
            stopMenuItem.Text = "Stop";
            stopMenuItem.Click += this.Stop_Click;
            stopMenuItem.Image = Properties.Resources.CopyStop2_32px;
            contextMenuStrip.Items.Add(stopMenuItem);

            ToolStripSeparator stopSep = new ToolStripSeparator();
            contextMenuStrip.Items.Add(stopSep);

            // Configure
            ToolStripMenuItem configureMenu = new ToolStripMenuItem();
            configureMenu.Text = "Configure";
            configureMenu.Click += new EventHandler(Configure_Click);
            configureMenu.Image = Properties.Resources.Configure_32px;
            contextMenuStrip.Items.Add(configureMenu);

            ToolStripSeparator configureSep = new ToolStripSeparator();
            contextMenuStrip.Items.Add(configureSep);

            // About
            ToolStripMenuItem aboutBoxMenu = new ToolStripMenuItem();
            aboutBoxMenu.Text = "About";
            aboutBoxMenu.Click += new EventHandler(About_Click);
            aboutBoxMenu.Image = Properties.Resources.About;
            contextMenuStrip.Items.Add(aboutBoxMenu);


            ToolStripSeparator aboutSep = new ToolStripSeparator();
            contextMenuStrip.Items.Add(aboutSep);

            // Exit
            ToolStripMenuItem exitMenuItem = new ToolStripMenuItem();
            exitMenuItem.Text = "Exit";
            exitMenuItem.Click += new EventHandler(Exit_Click);
            exitMenuItem.Image = Properties.Resources.Exit;
            contextMenuStrip.Items.Add(exitMenuItem);

            return contextMenuStrip;
        }

        // FUNCTION Run_Click
        // Event called when the user clicks on the Run menu item
        private void Run_Click(object sender, EventArgs e)
        {
            // The icon changes whatever the worker does with the request. A missing folder is told
            // as at start.
            m_icon.Icon = Properties.Resources.CopyRun;
            // The first argument to ShowBalloonTip is a timeout in milliseconds; Windows applies
            // its own minimum display time.
            if (!m_worker.run())
                m_icon.ShowBalloonTip(1, "CONFIG ERROR", "PLEASE CHECK COPYAGENT CONFIGURATION : RUN ERROR", ToolTipIcon.Error);
        }

        // FUNCTION Pause_Click
        // Event called when the user clicks on the Pause menu item
        private void Pause_Click(object sender, EventArgs e)
        {
            // The icon is changed before the worker is asked, whatever pause() then does.
            m_icon.Icon = Properties.Resources.CopyPaused;
            m_worker.pause();
        }

        // FUNCTION Stop_Click
        // Event called when the user clicks on the Stop menu item
        private void Stop_Click(object sender, EventArgs e)
        {
            m_icon.Icon = Properties.Resources.CopyStop;
            m_worker.stop();
        }

        // FUNCTION ShowStatus_Click
        // Event called when the user clicks on the Show Status menu item
        private void ShowStatus_Click(object sender, EventArgs e)
        {
            if (!isConfigLoaded)
            {
                // A closed worker is paused first; isOpen is then tested again, and the status
                // window is only shown if the worker is open by then.
                if (!m_worker.isOpen)
                {
                    m_icon.Icon = Properties.Resources.CopyPaused;
                    m_worker.pause();
                }

                if (m_worker.isOpen)
                {
                    m_worker.showStatus(true);
                }
            }
        }

    // FUNCTION Configure_Click
    // Event called when the user clicks on the Configure menu item
    private void Configure_Click(object sender, EventArgs e)
        {
            // This stop happens before the isConfigLoaded check, so clicking Configure while the
            // dialog is already open still stops an open worker.
            if (m_worker.isOpen)
            {
                m_icon.Icon = Properties.Resources.CopyStop;
                m_worker.stop();
            }

            if (!isConfigLoaded)
            {
                isConfigLoaded = true;

                Configure configuration = new Configure(m_worker, m_options, m_bRemote, false);

                configuration.ShowDialog();
                // Only when the dialog reports a change are the options saved with saveREG and
                // then passed to the worker; otherwise both are left untouched.
                if (configuration.bUpdated)
                {
                    m_options.saveREG();
                    m_worker.updateConfig(m_options);
                }
                // A form shown with ShowDialog isn't disposed when it closes, so it is disposed
                // here.
                configuration.Dispose();

                isConfigLoaded = false;
            }
        }

        // FUNCTION About_Click
        // Event called when the user clicks on the About menu item
        private void About_Click(object sender, EventArgs e)
        {
            if (!isAboutLoaded)
            {
                isAboutLoaded = true;
                AboutBox aboutBox = new AboutBox(ref m_options,m_bRemote);
                aboutBox.ShowDialog();
                aboutBox.Dispose();
                // The dialog is modal, so the flag is cleared only after the user has closed it.
                isAboutLoaded = false;
            }

        }

        // FUNCTION Exit_Click
        // Event called when the user clicks on the Exit menu item
        private void Exit_Click(object sender, EventArgs e)
        {
            if (m_bRemote)
            {
                // Button3, Cancel, is the default, so pressing Enter does not exit; only Yes
                // closes the worker and quits, while No and Cancel both do nothing.
                var result = MessageBox.Show("WARNING: CopyAgent is being managed by DVR\n\nAre you sure you wish to manually exit CopyAgent?\n\nDVR may automatically restart this agent!", "Quit Blackbox Copy Agent Service", MessageBoxButtons.YesNoCancel, MessageBoxIcon.Question, MessageBoxDefaultButton.Button3);
                if (result == DialogResult.Yes)
                {
                    // The worker is closed before Application.Exit ends the message loops.
                    m_worker.close();
                    Application.Exit();
                }
            }
            else
            {
                var result = MessageBox.Show("Are you sure you wish to exit CopyAgent?", "Quit Copy Agent Service", MessageBoxButtons.YesNoCancel, MessageBoxIcon.Question, MessageBoxDefaultButton.Button3);
                if (result == DialogResult.Yes)
                {
                    m_worker.close();
                    Application.Exit();
                }
            }
        }
    }
}
