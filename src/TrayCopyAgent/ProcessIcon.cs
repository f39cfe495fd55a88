/*
 * Runs a system tray icon that controls a CopyWorker. The constructor loads options from the
 * registry. Display then creates the worker and its context menu, and starts the worker running or
 * paused depending on whether a marker file exists in the monitored folder. The worker reports
 * state changes through cwCallback, which sets four boolean flags and shows balloon tips. A
 * one-second timer reads those flags to choose the tray icon and tooltip text. A quit request only
 * sets a flag; the next timer tick closes the worker and exits the application.
 */
using System;
using System.Windows.Forms;

namespace TrayCopyAgent
{
    /// <summary>
    /// Notification Icon Wrapper
    /// </summary>
    class ProcessIcon : IDisposable
    {
        /// <summary>
        /// Passed unchanged to the CopyWorker and to the context menu builder when Display runs.
        /// </summary>
        private bool ib_isRemoteControlled = false;
        private IntPtr ix_hWndRemote = IntPtr.Zero;
        private int ix_hWndLocal = 0;

        /// <summary>
        /// The NotifyIcon object.
        /// </summary>
        NotifyIcon m_NotifyIcon;
        /// <summary>
        /// Stays null until Display runs, so the monitored properties and the m_run, m_pause,
        /// m_stop and m_quit methods must not be used before Display.
        /// </summary>
        private CopyWorker m_CopyWorker;
        /// <summary>
        /// Created in the constructor and brought up by wf_show when a copy fails while the
        /// free-space alarm option is on.
        /// </summary>
        private wAlarm m_AlarmWindow;
        private System.Timers.Timer ix_timer;
        private Options ix_options;
        /// <summary>
        /// Set by requestQuit and read only by the timer, so quitting happens on the next tick
        /// rather than immediately.
        /// </summary>
        private bool ib_quitAsap = false;

        /// <summary>
        /// Lets cwCallback skip the balloon for the first store query result it receives, while
        /// later results are shown.
        /// </summary>
        private bool ib_ignoreFirst = true;

        /// <summary>
        /// These four flags are written only by cwCallback and read by the timer and m_getStatus;
        /// they start false, which the timer shows as the stopped icon.
        /// </summary>
        private bool m_CopyWorkerRunning = false;
        private bool m_CopyWorkerTranscoding = false;
        private bool m_CopyWorkerOpen = false;
        private bool m_CopyAlarmActive = false;

        /// <summary>
        /// The setter writes the folder into the shared options and then passes the whole options
        /// object to the worker.
        /// </summary>
        public string monitoredFolder
        {
            get { return (ix_options.gs_monitorFolder); }
            set { ix_options.gs_monitorFolder = value;
                m_CopyWorker.updateConfig(ix_options);
            }
        }
        
        /// <summary>
        /// Exchanges the monitored file types as a comma-separated string built from and parsed
        /// into the two option flags.
        /// </summary>
        public string monitoredTypes
        {
            get { return (getTypeList()); }
            set { setTypeList(value);
                m_CopyWorker.updateConfig(ix_options);
            }
        }

        /// <summary>
        /// Exchanges the free-space alarm option as the text "SpaceMonitored" or "NotMonitored".
        /// </summary>
        public string monitoredMethod
        {
            get { return (getMonitorMethod()); }
            set { setMonitorMethod(value);
                m_CopyWorker.updateConfig(ix_options);
            }
        }

        public void requestQuit() 
        {
            ib_quitAsap = true;
        }

        public void showMessage(string sTitle, string sMsg)
        {
            m_NotifyIcon.ShowBalloonTip(1000, sTitle, sMsg, ToolTipIcon.Warning);
        }

        /// <summary>
        /// Adds a comma only when the list already has an entry, so both flags give "mp4,mpg", one
        /// flag gives "mp4" or "mpg", and neither gives "".
        /// </summary>
        private string getTypeList()
        {
            string sList = "";

            if (ix_options.gb_monitor_mp4)
                sList  = sList + ((sList != "") ? "," : "") + "mp4";

            if (ix_options.gb_monitor_mpg)
                sList  = sList + ((sList != "") ? "," : "") + "mpg";

            return (sList);
        }

        /// <summary>
        /// An empty string leaves both flags unchanged. Otherwise each flag is set by a
        /// case-sensitive substring test, so "mpg" turns mp4 off and mpg on, and "MP4" turns both
        /// off.
        /// </summary>
        private void setTypeList(string aList)
        {
            if (aList == "")
                return;

            if (aList.Contains("mp4"))
                ix_options.gb_monitor_mp4 = true;
            else
                ix_options.gb_monitor_mp4 = false;

            if (aList.Contains("mpg"))
                ix_options.gb_monitor_mpg = true;
            else
                ix_options.gb_monitor_mpg = false;
        }

        private string getMonitorMethod()
        {
            string sMethod = "";

            if (ix_options.gb_alarm_freeSpace)
            {
                sMethod = "SpaceMonitored";
            }
            else 
            {
                sMethod = "NotMonitored";
            }

            return (sMethod);
        }

        private void setMonitorMethod(string aMethod)
        {
            // The test is a case-insensitive prefix match, so "spaceMonitored" and
            // "SpaceMonitoredX" both enable the alarm, and any other text disables it.
            if (aMethod.ToLower().StartsWith("spacemonitored"))
            {
                ix_options.gb_alarm_freeSpace = true;
            }
            else
            {
                ix_options.gb_alarm_freeSpace = false;
            }
        }


 
        /// <summary>
        /// Flipped on every timer tick, so ticks alternate between the plain state icon and the
        /// detailed icon with its tooltip text.
        /// </summary>
        private bool ib_iconBox = true;

        /// <summary>
        /// Constructer
        /// </summary>
        public ProcessIcon(bool bIsRemoteControlled, int hWndLocal, IntPtr hWndRemote)
        {
            ib_isRemoteControlled = bIsRemoteControlled;
            ix_hWndRemote = hWndRemote;

            ix_options = new Options();
            // Options are filled from the registry before Display reads the folder and type
            // settings from them.
            ix_options.loadREG();

            m_NotifyIcon = new NotifyIcon();
            m_AlarmWindow = new wAlarm();
            

            // Ticks every 1000 ms and repeats because AutoReset is true. It stays disabled until
            // the end of Display, so no tick runs before the worker exists.
            ix_timer = new System.Timers.Timer(1000.0);
            ix_timer.Interval = 1000;
            ix_timer.AutoReset = true;
            ix_timer.Elapsed += new System.Timers.ElapsedEventHandler(ix_timer_Elapsed);
        }

        /// <summary>
        /// Destructor
        /// </summary>
        ~ProcessIcon()
        {
            
        }

        /// <summary>
        /// The tray text takes at most 63 characters, so a text with a long folder is cut to fit.
        /// </summary>
        private static string trayText(string as_text)
        {
            // A 70-character text keeps only its first 63 characters; shorter text is returned
            // unchanged.
            return (as_text.Length > 63) ? as_text.Substring(0, 63) : as_text;
        }

        /// <summary>
        /// Displays the icon in the system tray.
        /// </summary>
        public void Display()
        {
            m_AlarmWindow.Visible = true;
            m_AlarmWindow.Visible = false;
            
            m_NotifyIcon.MouseClick += new MouseEventHandler(ni_MouseClick);

            m_NotifyIcon.Icon = TrayCopyAgent.Properties.Resources.PelnoVoCopyAgent;
            m_NotifyIcon.Text = "PelnoVo Marine: Copy/Transcode Agent";
            m_NotifyIcon.Visible = true;

            // The worker gets the same options object that the property setters later change and
            // push back through updateConfig.
            m_CopyWorker = new CopyWorker(ix_options, ib_isRemoteControlled);

            // Subscribed before run or pause is called below, so state changes they signal reach
            // cwCallback.
            m_CopyWorker.stateChange += new CopyWorker.cb_StateChange(cwCallback);

            // Attach a context menu.
            m_NotifyIcon.ContextMenuStrip = new ContextMenus().Create(ix_options, m_NotifyIcon, m_CopyWorker, ib_isRemoteControlled);


            // With no folder configured, the worker is neither run nor paused. The flags stay
            // false, so the timer soon shows the STOPPED text.
            if (ix_options.gs_monitorFolder == "")
            {
                m_NotifyIcon.Text = "CopyAgent : NOT CONFIGURED";

                m_NotifyIcon.ShowBalloonTip(1, 
                                            "CONFIG ERROR", 
                                            "PLEASE CONFIGURE COPYAGENT", 
                                            System.Windows.Forms.ToolTipIcon.Error);
            }
            else
            {
                // Auto-start depends on a marker file named ____TCA.RUN inside the monitored
                // folder. Without it the worker is started paused.
                if (!System.IO.File.Exists(ix_options.gs_monitorFolder + "/____TCA.RUN"))
                {
                    if (m_CopyWorker.pause())
                    {
                        m_NotifyIcon.Text = trayText("CopyAgent : PAUSED [" + ix_options.gs_monitorFolder + "]");

                        m_NotifyIcon.ShowBalloonTip(1,
                                                    "AUTO-RUN DISABLED",
                                                    "CopyAgent PAUSED : Please Select RUN ASAP",
                                                    System.Windows.Forms.ToolTipIcon.Warning);
                    }
                    else
                    {
                        m_NotifyIcon.Text = "CopyAgent : Startup Error";

                        m_NotifyIcon.ShowBalloonTip(1,
                                                    "RUNTIME ERROR",
                                                    "PLEASE CHECK COPYAGENT CONFIGURATION : PAUSE ERROR",
                                                    System.Windows.Forms.ToolTipIcon.Error);
                    }
                }
                else
                {
                    if (m_CopyWorker.run())
                    {
                        m_NotifyIcon.Text = trayText("CopyAgent : Active [" + ix_options.gs_monitorFolder + "]");
                    }
                    else
                    {
                        m_NotifyIcon.Text = "CopyAgent : Startup Error";

                        m_NotifyIcon.ShowBalloonTip(1,
                                                    "CONFIG ERROR",
                                                    "PLEASE CHECK COPYAGENT CONFIGURATION : RUN ERROR",
                                                    System.Windows.Forms.ToolTipIcon.Error);
                    }
                }
            }
        
            ix_timer.Enabled = true;
        }

        

        /// <summary>
        /// Maps each worker state to flag changes and balloon tips. obj is cast to string wherever
        /// it is shown, so it must be a string or null for those states.
        /// </summary>
        public void cwCallback(CopyWorker.eWorkerState signalledState, string StatusMessage, object obj)
        {
            switch (signalledState)
            {
                case CopyWorker.eWorkerState.wOpen:
                    m_CopyWorkerOpen = true;
                    // Opening clears any active alarm, so a later failed copy can raise the alarm
                    // window again.
                    m_NotifyIcon.ShowBalloonTip(1000, "Status", "Copy Agent Started", ToolTipIcon.Info);
                    m_CopyAlarmActive = false;
                    break;

                case CopyWorker.eWorkerState.wRun:
                    m_CopyWorkerOpen = true;
                    m_CopyWorkerRunning = true;
                    m_CopyAlarmActive = false;
                    m_NotifyIcon.ShowBalloonTip(1000, "Status", "Copy Agent Active " + StatusMessage + " " + (string)obj, ToolTipIcon.Info);
                    break;

                case CopyWorker.eWorkerState.wPause:
                    m_CopyWorkerOpen = true;
                    m_CopyWorkerRunning = false;
                    m_CopyAlarmActive = false;
                    m_NotifyIcon.ShowBalloonTip(1000, "Status", "Copy Agent " + StatusMessage + " " + (string)obj, ToolTipIcon.Info);
                    break;

                case CopyWorker.eWorkerState.wStoreQuery:
                    break;

                case CopyWorker.eWorkerState.wStoreQueryResult:
                    // The first query result after construction is consumed silently. Each later
                    // one shows the folder, free and total space, and the free percentage.
                    if (ib_ignoreFirst)
                    {
                        ib_ignoreFirst = false;
                    }
                    else
                        m_NotifyIcon.ShowBalloonTip(1000, "CopyAgent", 
                                                      "Folder: " + m_CopyWorker.storeFolder + " [" + (m_CopyWorker.storeFree/1000000000).ToString() + "/" + (m_CopyWorker.storeCapacity/1000000000).ToString() + "GB]  :  " + m_CopyWorker.storePercentFree.ToString("00.0") + "% Free", 
                                                      ToolTipIcon.Info);

                    break;

                case CopyWorker.eWorkerState.wStoreQueryError:
                    m_NotifyIcon.ShowBalloonTip(1, "Copy", "CHECK CONFIGURATION", ToolTipIcon.Error);
                    break;

                case CopyWorker.eWorkerState.wStoreCopyStarted:
                    m_CopyWorkerTranscoding = true;
                    m_NotifyIcon.ShowBalloonTip(1, "Copy", "Transcoding " + (string)obj, ToolTipIcon.Info);

                    break;

                case CopyWorker.eWorkerState.wStoreCopyItem:
                    m_NotifyIcon.ShowBalloonTip(1, "Copy", "Transcoding " + (string)obj, ToolTipIcon.Info);
                    break;

                case CopyWorker.eWorkerState.wStoreCopyError:
                    m_NotifyIcon.ShowBalloonTip(1, "Copy", "Copy ERR: " + StatusMessage + " " + (string)obj, ToolTipIcon.Error);
                    break;

                case CopyWorker.eWorkerState.wStoreCopyFailed:
                    m_CopyWorkerTranscoding = false;
                    m_NotifyIcon.ShowBalloonTip(1, "Copy", "Copy FAILED: " + StatusMessage + " " + (string)obj, ToolTipIcon.Error);

                    // m_CopyAlarmActive makes the alarm window open only once per run of failures.
                    // Open, run, pause, finished and quit each clear it.
                    if (ix_options.gb_alarm_freeSpace && !m_CopyAlarmActive)
                    {
                        m_CopyAlarmActive = true;

                        if (m_AlarmWindow != null) 
                            m_AlarmWindow.wf_show();
                    }

                    break;

                case CopyWorker.eWorkerState.wStoreCopyFinished:  
                    m_CopyWorkerTranscoding = false;
                    m_CopyAlarmActive = false;
                    m_NotifyIcon.ShowBalloonTip(1, "Copy", "Completed " + (string)obj, ToolTipIcon.Info);

                    break;


                case CopyWorker.eWorkerState.wQuiting:
                    break;

                // Clearing every flag makes the next timer ticks show the stopped icon and text,
                // and makes m_getStatus return 0.
                case CopyWorker.eWorkerState.wQuit:
                    m_CopyWorkerRunning = false;
                    m_CopyWorkerOpen = false;
                    m_CopyWorkerTranscoding = false;
                    m_CopyAlarmActive = false;
                    break;
            }
        }

        /// <summary>
        /// When the application closes, this method will remove the icon from the system tray immediately.
        /// </summary>
        public void Dispose()
        {
            // When the application closes, this will remove the icon from the system tray immediately.
            m_NotifyIcon.Dispose();
        }

        /// <summary>
        /// Handles the MouseClick event of the ni control.
        /// </summary>
        void ni_MouseClick(object sender, MouseEventArgs e)
        {
            if (e.Button == MouseButtons.Left)
            {
                // A left click shows status only while the worker reports itself open; other
                // buttons open the context menu instead.
                if (m_CopyWorker != null && m_CopyWorker.isOpen)
                {
                    m_CopyWorker.showStatus(true);
                }


            }

        }

        private void ix_timer_Elapsed(object sender, System.Timers.ElapsedEventArgs e)
        {
            // The timer is disabled before m_quit so no further tick repeats the close and exit.
            if (ib_quitAsap)
            {
                ix_timer.Enabled = false;
                m_quit();
            }
            else
            {
                // The first tick of each pair sets only the icon, chosen from the running and open
                // flags. For example, open but not running gives the paused icon.
                if (ib_iconBox) 
                {
                    ib_iconBox = !ib_iconBox;

                    if (m_CopyWorkerRunning)
                        m_NotifyIcon.Icon = TrayCopyAgent.Properties.Resources.CopyRun;
                    else
                        if (m_CopyWorkerOpen)
                            m_NotifyIcon.Icon = TrayCopyAgent.Properties.Resources.CopyPaused;
                        else
                            m_NotifyIcon.Icon = TrayCopyAgent.Properties.Resources.CopyStop;
                }
                else
                {
                    ib_iconBox = !ib_iconBox;

                    // The second tick also sets the tooltip. Running while transcoding shows the
                    // agent icon with "Transcoding"; running and idle shows the waiting icon with
                    // the folder, cut to 63 characters.
                    if (m_CopyWorkerRunning)
                    {
                        if (m_CopyWorkerTranscoding)
                        {
                            m_NotifyIcon.Icon = TrayCopyAgent.Properties.Resources.TrayCopyAgent;
                            m_NotifyIcon.Text = "CopyAgent : Transcoding";
                        }
                        else
                        {
                            m_NotifyIcon.Icon = TrayCopyAgent.Properties.Resources.CopyWaiting;
                            m_NotifyIcon.Text = trayText("CopyAgent : Monitoring [" + ix_options.gs_monitorFolder + "]");
                        }
                    }
                    else
                        if (m_CopyWorkerOpen)
                        {
                            m_NotifyIcon.Icon = TrayCopyAgent.Properties.Resources.CopyPaused;
                            m_NotifyIcon.Text = trayText("CopyAgent : PAUSED [" + ix_options.gs_monitorFolder + "]");
                        }
                        else
                        {
                            m_NotifyIcon.Icon = TrayCopyAgent.Properties.Resources.CopyStop;
                            m_NotifyIcon.Text = "CopyAgent : STOPPED";
                        }
                }
            }
        }

        public void m_run()
        {
            // Icons set here and in m_pause and m_stop last only until the next timer tick, which
            // chooses the icon again from the flags.
            m_NotifyIcon.Icon = TrayCopyAgent.Properties.Resources.CopyRun;
            m_NotifyIcon.Icon = TrayCopyAgent.Properties.Resources.PelnoVoCopyAgent;

            m_CopyWorker.run();
        }

        public void m_pause()
        {
            m_NotifyIcon.Icon = TrayCopyAgent.Properties.Resources.CopyPaused;

            m_CopyWorker.pause();
        }

        public void m_stop()
        {
            m_NotifyIcon.Icon = TrayCopyAgent.Properties.Resources.CopyStop2_ico;

            m_CopyWorker.stop();
        }

        public void m_quit()
        {
            // Closes the worker before exiting, so the worker can finish its own shutdown first.
            m_CopyWorker.close();

            Application.Exit();
        }

        /// <summary>
        /// Returns a status code from the flags: 0 means not open, 1 means open, not running and
        /// with no alarm, 2 means not transcoding, 128 means transcoding with the alarm active, and
        /// 4 covers the rest. For example, a running, transcoding worker gives 4; after a failed
        /// copy with the alarm on, transcoding is false, so it gives 2, not 128.
        /// </summary>
        public int m_getStatus()
        {
            if (!m_CopyWorkerOpen)
                return (0);

            if (!m_CopyWorkerRunning && !m_CopyAlarmActive)
                return (1);

            if (!m_CopyWorkerTranscoding)
                return (2);

            if (m_CopyAlarmActive)
                return (128);

            return (4);
        }


    }
}
