/*
 * A one-shot timer drives the scans, and it is re-armed only after each scan ends, so scans never
 * overlap. Each scan runs under a lock that stop also takes. It reads the target drive's free
 * space, reconciles the monitored folder with the tracked media list, then copies or transcodes
 * the pending records. Each state change is saved to an XML file. The list is swapped under a
 * second lock so that the UI thread can build status rows from it. Every state goes through raise,
 * which posts to the thread that owns the status window before logging and notifying.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Threading;
using System.Windows.Forms;
using System.Xml;

namespace TrayCopyAgent
{
    /// <summary>
    /// Watches the monitored folder and copies, or transcodes with ffmpeg, each recording that has
    /// settled into the target folder. Scans run every scheduleDelayDefault seconds on a thread-pool
    /// timer; each state is raised through stateChange on the UI thread that made the worker.
    /// </summary>
    class CopyWorker
    {
        /// <summary>
        /// Only wStoreQueryError, wStoreCopyError and wStoreCopyFailed are logged as ERR; every
        /// other state is logged as EVT.
        /// </summary>
        public enum eWorkerState
        {
            wOpen,
            wRun,
            wPause,
            wStoreQuery,
            wStoreQueryResult,
            wStoreQueryError,
            wStoreCopyStarted,
            wStoreCopyItem,
            wStoreCopyError,
            wStoreCopyFailed,
            wStoreCopyFinished,
            wQuiting,
            wQuit
        }

        /// <summary>
        /// obj is a folder path or a file name. For wStoreCopyItem it is the name followed by the
        /// progress text.
        /// </summary>
        public delegate void cb_StateChange(eWorkerState signalledState, string StatusMessage, object obj);
        /// <summary>
        /// Called only on the status window's thread, because raise posts there first.
        /// </summary>
        public event cb_StateChange stateChange;

        /// <summary>
        /// The media list lives in Options.varBasePath under this name.
        /// </summary>
        public const string CONST_MEDIA_FILE = "tbl_media.xml";

        /// <summary>
        /// Replaced as a whole by updateConfig. scan takes one local reference, so a scan uses a
        /// single Options object from start to end.
        /// </summary>
        private Options ix_options;
        private bool ib_open = false;
        /// <summary>
        /// Volatile because the UI thread clears it while the timer thread reads it. It is checked
        /// before each scan, before each copy and before re-arming the timer.
        /// </summary>
        private volatile bool ib_running = false;
        /// <summary>
        /// Created with an infinite period, so each expiry fires once. The delay therefore counts
        /// from the end of one scan to the start of the next.
        /// </summary>
        private System.Threading.Timer ix_scanTimer;
        /// <summary>
        /// Held for a whole scan. stop takes it as well, so it waits for a copy in progress before
        /// saving and closing.
        /// </summary>
        private readonly object ix_scanLock = new object();
        /// <summary>
        /// Guards reading and replacing m_mediaList between the scan thread and the UI thread's
        /// status rows.
        /// </summary>
        private readonly object ix_listLock = new object();
        /// <summary>
        /// Replaced wholesale by loadMediaList and probeFolder. copyItem changes the records'
        /// fields in place.
        /// </summary>
        private List<tbl_media> m_mediaList = new List<tbl_media>();
        private PRILATO_Logger m_logger = null;
        private wStatus m_statusWindow;
        /// <summary>
        /// Starts at MinValue so the first progress report passes the two-second throttle.
        /// </summary>
        private DateTime ix_lastProgress = DateTime.MinValue;

        /// <summary>
        /// The store figures from the last successful queryStore. They are written on the scan
        /// thread and read on the UI thread.
        /// </summary>
        private string is_storeFolder = "";
        private long il_storeFree = 0;
        private long il_storeCapacity = 0;
        private double id_storePercentFree = 0.0;

        public bool isOpen { get { return ib_open; } }
        public string storeFolder { get { return is_storeFolder; } }
        public long storeFree { get { return il_storeFree; } }
        public long storeCapacity { get { return il_storeCapacity; } }
        public double storePercentFree { get { return id_storePercentFree; } }

        /// <summary>
        /// Must be called on the UI thread: the status window and its handle are made here, and the
        /// scans hand their states to that thread through it.
        /// </summary>
        public CopyWorker(Options aOptions, bool bRemote)
        {
            ix_options = aOptions;
            m_statusWindow = new wStatus(bRemote);
            // Reading Handle creates the window handle on this thread, so InvokeRequired and
            // BeginInvoke work in raise before the window is ever shown.
            IntPtr lx_handle = m_statusWindow.Handle;
            // Created disarmed; run arms it.
            ix_scanTimer = new System.Threading.Timer(scanTimer_Elapsed, null, Timeout.Infinite, Timeout.Infinite);
        }

        private string mediaFile
        {
            // Built from the current options on each use, so a new varBasePath takes effect at the
            // next load or save.
            get { return Path.Combine(ix_options.varBasePath, CONST_MEDIA_FILE); }
        }

        #region control

        /// <summary>
        /// Starts the scans. False, and nothing started, when either folder is empty or missing.
        /// </summary>
        public bool run()
        {
            if (!Directory.Exists(ix_options.gs_monitorFolder) || !Directory.Exists(ix_options.gs_targetFolder))
                return false;

            // open runs only once per open/stop cycle. It loads the saved list and starts the
            // logger.
            if (!ib_open)
                open();

            ib_running = true;
            // The first scan comes one full delay after run, not at once. For example, a delay of
            // 5 gives 5000 ms.
            ix_scanTimer.Change(ix_options.scheduleDelayDefault * 1000, Timeout.Infinite);
            raise(eWorkerState.wRun, "", ix_options.gs_monitorFolder);
            return true;
        }

        /// <summary>
        /// Opens the worker when needed and keeps it open with no scans.
        /// </summary>
        public bool pause()
        {
            // The flag is cleared before the timer is disarmed. A scan already past its check
            // finishes only the copy in progress, and scanTimer_Elapsed then does not re-arm.
            ib_running = false;
            ix_scanTimer.Change(Timeout.Infinite, Timeout.Infinite);

            if (!ib_open)
                open();

            raise(eWorkerState.wPause, "PAUSED", ix_options.gs_monitorFolder);
            return true;
        }

        /// <summary>
        /// Ends the scans and closes. A copy in progress is finished first, so the list is saved
        /// after its last change.
        /// </summary>
        public void stop()
        {
            ib_running = false;
            ix_scanTimer.Change(Timeout.Infinite, Timeout.Infinite);

            // Blocks until any running scan leaves its lock, so the save below sees that scan's
            // last change.
            lock (ix_scanLock)
            {
                if (ib_open)
                {
                    saveMediaList();
                    if (m_logger != null)
                        m_logger.close();
                    m_logger = null;
                    ib_open = false;
                }
            }
            // Raised whether or not the worker was open.
            raise(eWorkerState.wQuit, "STOPPED", "");
        }

        public void close()
        {
            raise(eWorkerState.wQuiting, "QUITTING", "");
            stop();
        }

        /// <summary>
        /// The next scan reads its settings from aOptions.
        /// </summary>
        public void updateConfig(Options aOptions)
        {
            // A scan already running keeps its own snapshot. The logger is made only in open, so a
            // change to the log settings applies from the next open.
            ix_options = aOptions;
        }

        public void showStatus(bool bShow)
        {
            // Filled before showing, because raise refreshes the window only while it is visible.
            m_statusWindow.wf_update(storeLine(), statusRows());
            m_statusWindow.wf_show(bShow);
        }

        private void open()
        {
            loadMediaList();

            if (ix_options.gb_log_enable)
            {
                // A new CSV file for each open, named with the product code and the time of
                // opening to the second.
                m_logger = new PRILATO_Logger(Path.Combine(ix_options.varBasePath, Options.productCode + "_" + DateTime.Now.ToString("yyyy-MM-dd_HH-mm-ss") + ".csv"));
                m_logger.setLogOpt("LOGALL", ix_options.gb_log_all);
            }

            ib_open = true;
            raise(eWorkerState.wOpen, "OPEN", ix_options.gs_monitorFolder);
        }

        /// <summary>
        /// On the UI thread: logs the state (errors always, the rest with LOGALL), tells the
        /// listeners and refreshes the status window while it is shown. A scan's states are queued
        /// to that thread.
        /// </summary>
        private void raise(eWorkerState ae_state, string as_message, object ax_obj)
        {
            // True on the timer thread. BeginInvoke queues the same call to the UI thread and
            // returns without waiting, so a scan never blocks on the UI.
            if (m_statusWindow.InvokeRequired)
            {
                m_statusWindow.BeginInvoke((MethodInvoker)delegate { raise(ae_state, as_message, ax_obj); });
                return;
            }

            // Read once into a local, so the null check and the call use the same logger.
            PRILATO_Logger lx_logger = m_logger;
            if (lx_logger != null)
            {
                bool lb_error = ae_state == eWorkerState.wStoreQueryError || ae_state == eWorkerState.wStoreCopyError || ae_state == eWorkerState.wStoreCopyFailed;
                lx_logger.log(lb_error ? "ERR" : "EVT", "COPY", new string[] { ae_state.ToString(), as_message, ax_obj as string });
            }

            cb_StateChange lx_handler = stateChange;
            if (lx_handler != null)
                lx_handler(ae_state, as_message, ax_obj);

            // A hidden window is filled when showStatus shows it.
            if (m_statusWindow.Visible)
                m_statusWindow.wf_update(storeLine(), statusRows());
        }

        #endregion

        #region scans

        private void scanTimer_Elapsed(object state)
        {
            scan();
            if (ib_running)
                ix_scanTimer.Change(ix_options.scheduleDelayDefault * 1000, Timeout.Infinite);
        }

        /// <summary>
        /// One scan: the store figures, then the monitored folder, then the copies that are due.
        /// </summary>
        internal void scan()
        {
            lock (ix_scanLock)
            {
                // Checked again under the lock, because a pause or stop can land between the timer
                // firing and the lock being taken.
                if (!ib_running)
                    return;

                Options lx_options = ix_options;
                try
                {
                    // Copies run only when the target folder was found. An exception from
                    // probeFolder, such as a missing monitored folder, is caught below and
                    // reported as wStoreQueryError.
                    if (queryStore(lx_options))
                        copyPending(lx_options, probeFolder(lx_options));
                }
                catch (Exception ex)
                {
                    raise(eWorkerState.wStoreQueryError, ex.Message, lx_options.gs_monitorFolder);
                }
            }
        }

        private bool queryStore(Options ao)
        {
            raise(eWorkerState.wStoreQuery, "", ao.gs_targetFolder);

            if (!Directory.Exists(ao.gs_targetFolder))
            {
                raise(eWorkerState.wStoreQueryError, "TARGET FOLDER MISSING", ao.gs_targetFolder);
                return false;
            }

            DriveInfo lx_drive = new DriveInfo(Path.GetFullPath(ao.gs_targetFolder));
            il_storeFree = lx_drive.AvailableFreeSpace;
            il_storeCapacity = lx_drive.TotalSize;
            // For example, 50 GB free of 200 GB gives 25.0. A capacity of zero gives 0.0 instead
            // of dividing by zero.
            id_storePercentFree = (il_storeCapacity > 0) ? 100.0 * il_storeFree / il_storeCapacity : 0.0;
            is_storeFolder = ao.gs_targetFolder;

            raise(eWorkerState.wStoreQueryResult, "", is_storeFolder);
            return true;
        }

        /// <summary>
        /// Probes every known recording of the enabled types again and adds the new ones. A known
        /// recording that is no longer watched is left as it is while its file exists. Returns the
        /// watched records, in list order.
        /// </summary>
        private List<tbl_media> probeFolder(Options ao)
        {
            SearchOption le_search = ao.gb_monitor_subfolders ? SearchOption.AllDirectories : SearchOption.TopDirectoryOnly;
            List<string> lx_files = new List<string>();
            foreach (string ls_file in Directory.GetFiles(ao.gs_monitorFolder, "*", le_search))
            {
                // Lower-cased so that ".MP4" and ".Mpg" also match.
                string ls_ext = Path.GetExtension(ls_file).ToLower();
                if ((ls_ext == ".mp4" && ao.gb_monitor_mp4) || (ls_ext == ".mpg" && ao.gb_monitor_mpg))
                    lx_files.Add(ls_file);
            }

            List<tbl_media> lx_watched = new List<tbl_media>();
            List<tbl_media> lx_kept = new List<tbl_media>();
            bool lb_changed = false;

            foreach (tbl_media lx_old in m_mediaList)
            {
                string ls_src = Path.Combine(lx_old.srcFolder, lx_old.srcFilename);
                // Remove both tests for the file and takes it out of the list, so after this loop
                // lx_files holds only files with no record. The match is an exact, case-sensitive
                // string comparison of the combined path.
                bool lb_watched = lx_files.Remove(ls_src);
                // A file that exists but is no longer watched, for example because its type was
                // switched off, keeps its old record object without being probed again.
                if (!lb_watched && File.Exists(ls_src))
                {
                    lx_kept.Add(lx_old);
                    continue;
                }

                // A watched record, or one whose file is gone, is rebuilt through the constructor
                // from its stored fields. A state different from the stored one marks the list as
                // changed.
                tbl_media lx_media = new tbl_media(lx_old.srcFolder, lx_old.srcFilename, lx_old.tgtFolder, lx_old.tgtFilename,
                                                   lx_old.srcCreateDate, lx_old.srcUpdateDate, lx_old.srcSize,
                                                   lx_old.tgtCreateDate, lx_old.tgtUpdateDate, lx_old.tgtSize, lx_old.state);
                if (lx_media.state != lx_old.state)
                    lb_changed = true;

                // Records in this state are dropped from the list here.
                if (lx_media.state == tbl_media.mediaState.AS_MARKFORREMOVAL)
                    continue;

                // Still growing: the next scan compares against the figures seen now.
                if (lx_media.state == tbl_media.mediaState.AS_NEW && lb_watched)
                {
                    // Stores the current size and write time for the next scan to compare against.
                    FileInfo lx_info = new FileInfo(ls_src);
                    lx_media.srcSize = lx_info.Length;
                    lx_media.srcUpdateDate = lx_info.LastWriteTime;
                    lb_changed = true;
                }

                lx_kept.Add(lx_media);
                // Only watched records are offered to copyPending.
                if (lb_watched)
                    lx_watched.Add(lx_media);
            }

            // Files with no record get a new one, and each one forces a save.
            foreach (string ls_file in lx_files)
            {
                lx_kept.Add(new tbl_media(true, Path.GetDirectoryName(ls_file), Path.GetFileName(ls_file)));
                lb_changed = true;
            }

            lock (ix_listLock)
                m_mediaList = lx_kept;

            // Saved only when a record was added or dropped, or its state or figures changed.
            if (lb_changed)
                saveMediaList();

            return lx_watched;
        }

        /// <summary>
        /// Copies the pending records, at most gi_batchSize in batch mode. A pause or stop lets the
        /// copy in progress end and starts no other.
        /// </summary>
        private void copyPending(Options ao, List<tbl_media> ax_watched)
        {
            int li_count = 0;
            foreach (tbl_media lx_media in ax_watched)
            {
                // Only AS_PENDING records are copied. Records in error or finished are passed over
                // on every scan.
                if (lx_media.state != tbl_media.mediaState.AS_PENDING)
                    continue;
                // For example, a batch size of 3 with 5 pending records copies 3 now and leaves 2
                // for later scans.
                if (!ib_running || (ao.gb_mode_batch && li_count >= ao.gi_batchSize))
                    break;

                li_count++;
                copyItem(ao, lx_media);
            }
        }

        private void copyItem(Options ao, tbl_media ax_media)
        {
            string ls_src = Path.Combine(ax_media.srcFolder, ax_media.srcFilename);
            // Only the file name is used, so files found in subfolders land directly in the target
            // folder. Transcoding always gives .mp4: show.mpg becomes show.mp4.
            string ls_tgtName = ao.gb_mode_transcode ? Path.ChangeExtension(ax_media.srcFilename, ".mp4") : ax_media.srcFilename;
            string ls_tgt = Path.Combine(ao.gs_targetFolder, ls_tgtName);

            // Saved and raised before the work starts, so the list and status show the record as
            // in progress during a long copy.
            ax_media.state = tbl_media.mediaState.AS_PROCESSING;
            saveMediaList();
            raise(eWorkerState.wStoreCopyStarted, "", ax_media.srcFilename);

            string ls_error = "";
            // Compares the free bytes with the source size, for transcodes as well. With 2 GB free
            // and a 3 GB source, nothing is attempted and the record goes back to pending.
            bool lb_noRoom = new DriveInfo(Path.GetFullPath(ao.gs_targetFolder)).AvailableFreeSpace < ax_media.srcSize;
            if (!lb_noRoom)
            {
                try
                {
                    if (ao.gb_mode_transcode)
                        ls_error = transcodeFile(ao, ls_src, ls_tgt, ax_media.srcFilename, ref lb_noRoom);
                    else
                        copyFile(ls_src, ls_tgt, ax_media.srcFilename);
                }
                catch (Exception ex)
                {
                    ls_error = ex.Message;
                    // Windows reports ERROR_HANDLE_DISK_FULL (39) or ERROR_DISK_FULL (112).
                    lb_noRoom = (ex.HResult & 0xFFFF) == 39 || (ex.HResult & 0xFFFF) == 112;
                }

                // A failed copy leaves no part of the target behind.
                if (ls_error != "" && File.Exists(ls_tgt))
                    File.Delete(ls_tgt);
            }

            if (ls_error == "" && !lb_noRoom)
            {
                // Reached only when the target was written, so its size and times are read from
                // disk.
                FileInfo lx_info = new FileInfo(ls_tgt);
                ax_media.tgtFolder = ao.gs_targetFolder;
                ax_media.tgtFilename = ls_tgtName;
                ax_media.tgtSize = lx_info.Length;
                ax_media.tgtCreateDate = lx_info.CreationTime;
                ax_media.tgtUpdateDate = lx_info.LastWriteTime;
                ax_media.state = tbl_media.mediaState.AS_FINISHED;
                saveMediaList();
                raise(eWorkerState.wStoreCopyFinished, "FINISHED", ax_media.srcFilename);

                // The source is deleted only after the record is saved as finished.
                if (ao.gb_action_deleteOnFinish)
                    File.Delete(ls_src);
                return;
            }

            // Without room the recording stays pending, to be copied once room is made.
            if (lb_noRoom)
            {
                ax_media.state = tbl_media.mediaState.AS_PENDING;
                saveMediaList();
                raise(eWorkerState.wStoreCopyFailed, "NO ROOM ON TARGET " + ao.gs_targetFolder, ax_media.srcFilename);
            }
            else
            {
                // copyPending skips this state, so a record in error is not tried again by later
                // scans.
                ax_media.state = tbl_media.mediaState.AS_PROCESSERROR;
                saveMediaList();
                raise(eWorkerState.wStoreCopyError, ls_error, ax_media.srcFilename);
            }
        }

        private void copyFile(string as_src, string as_tgt, string as_name)
        {
            // 1 MiB buffer.
            byte[] lx_buffer = new byte[1 << 20];
            // ReadWrite sharing lets the source be opened while another process still has it open
            // for writing.
            using (FileStream lx_in = new FileStream(as_src, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
            using (FileStream lx_out = new FileStream(as_tgt, FileMode.Create, FileAccess.Write))
            {
                long ll_done = 0;
                int li_read;
                while ((li_read = lx_in.Read(lx_buffer, 0, lx_buffer.Length)) > 0)
                {
                    lx_out.Write(lx_buffer, 0, li_read);
                    ll_done += li_read;
                    // For example, 300 MiB done of 1200 MiB gives "25%". An empty source never
                    // enters the loop, so Length is never zero here.
                    progress(as_name, (100 * ll_done / lx_in.Length).ToString() + "%");
                }
            }
        }

        /// <summary>
        /// The ffmpeg command line for the encoder settings: H.264 or H.265, the output height (0
        /// keeps the source's), the CRF (0 leaves the encoder's default) and the hw assist.
        /// </summary>
        internal static string ffmpegArguments(Options ao, string as_src, string as_tgt)
        {
            // -y overwrites an existing target, and -nostdin stops ffmpeg from reading the
            // console.
            string ls_args = "-y -nostdin";
            // AUTO becomes "-hwaccel auto" and NONE adds nothing. Any other text is passed to
            // -hwaccel as typed.
            if (ao.gs_enc_hwassist.ToUpper() == "AUTO")
                ls_args += " -hwaccel auto";
            else if (ao.gs_enc_hwassist.ToUpper() != "NONE")
                ls_args += " -hwaccel " + ao.gs_enc_hwassist;

            ls_args += " -i \"" + as_src + "\" -c:v " + (ao.gb_enc_h265 ? "libx265" : "libx264");
            if (ao.gi_enc_res != 0)
                ls_args += " -vf scale=-2:" + ao.gi_enc_res.ToString();
            if (ao.gi_enc_quality != 0)
                ls_args += " -crf " + ao.gi_enc_quality.ToString();

            // "-progress pipe:1" writes key=value lines to standard output. transcodeFile reads
            // the out_time lines from them for progress.
            return ls_args + " -c:a aac -progress pipe:1 -nostats \"" + as_tgt + "\"";
        }

        /// <summary>
        /// Runs ffmpeg from PATH. Returns "" on success, else ffmpeg's last error line.
        /// </summary>
        private string transcodeFile(Options ao, string as_src, string as_tgt, string as_name, ref bool ab_noRoom)
        {
            string ls_lastError = "";
            bool lb_noRoom = false;

            using (Process lx_ffmpeg = new Process())
            {
                // Started without the shell, so "ffmpeg" is resolved as a program name from PATH.
                lx_ffmpeg.StartInfo = new ProcessStartInfo("ffmpeg", ffmpegArguments(ao, as_src, as_tgt));
                lx_ffmpeg.StartInfo.UseShellExecute = false;
                lx_ffmpeg.StartInfo.CreateNoWindow = true;
                lx_ffmpeg.StartInfo.RedirectStandardOutput = true;
                lx_ffmpeg.StartInfo.RedirectStandardError = true;
                // The output and error callbacks run on pool threads while this method waits
                // below.
                lx_ffmpeg.OutputDataReceived += (sender, e) =>
                {
                    if (e.Data != null && e.Data.StartsWith("out_time="))
                        progress(as_name, e.Data.Substring(9));
                };
                lx_ffmpeg.ErrorDataReceived += (sender, e) =>
                {
                    if (!String.IsNullOrEmpty(e.Data))
                    {
                        ls_lastError = e.Data;
                        // The flag is latched by any error line with this text, and it holds even
                        // if later lines differ.
                        lb_noRoom |= e.Data.Contains("No space left on device");
                    }
                };

                lx_ffmpeg.Start();
                lx_ffmpeg.BeginOutputReadLine();
                lx_ffmpeg.BeginErrorReadLine();
                lx_ffmpeg.WaitForExit();

                // Passed back even when ffmpeg exits with 0.
                ab_noRoom = lb_noRoom;
                if (lx_ffmpeg.ExitCode != 0)
                    return (ls_lastError != "") ? ls_lastError : "ffmpeg exit code " + lx_ffmpeg.ExitCode.ToString();
            }
            return "";
        }

        /// <summary>
        /// Reports progress at most every two seconds, since each report is a balloon.
        /// </summary>
        private void progress(string as_name, string as_done)
        {
            // For example, with a report every half second, about one in four is raised.
            if ((DateTime.Now - ix_lastProgress).TotalSeconds < 2)
                return;
            ix_lastProgress = DateTime.Now;
            raise(eWorkerState.wStoreCopyItem, as_done, as_name + " " + as_done);
        }

        #endregion

        #region media list

        /// <summary>
        /// Reads the list saved by saveMediaList: a mediaList root with one child per record.
        /// </summary>
        private void loadMediaList()
        {
            // A missing file or unreadable XML leaves the list empty. Only XmlException is caught;
            // other read errors reach the caller.
            List<tbl_media> lx_list = new List<tbl_media>();
            if (File.Exists(mediaFile))
            {
                try
                {
                    XmlDocument lx_doc = new XmlDocument();
                    lx_doc.Load(mediaFile);
                    foreach (XmlNode lx_node in lx_doc.DocumentElement.ChildNodes)
                    {
                        // Child nodes with any other name, such as comments, are skipped.
                        if (lx_node.Name == "media")
                            lx_list.Add(new tbl_media(lx_node));
                    }
                }
                catch (XmlException ex)
                {
                    Console.WriteLine("CopyWorker: media list " + mediaFile + " unreadable: " + ex.Message);
                }
            }

            lock (ix_listLock)
                m_mediaList = lx_list;
        }

        private void saveMediaList()
        {
            // The whole file is rewritten on every save.
            XmlDocument lx_doc = new XmlDocument();
            lx_doc.AppendChild(lx_doc.CreateXmlDeclaration("1.0", "UTF-8", null));
            XmlNode lx_root = lx_doc.AppendChild(lx_doc.CreateElement("mediaList"));

            // Holds the list lock while writing, so a concurrent swap in probeFolder waits until
            // the records are written.
            lock (ix_listLock)
            {
                foreach (tbl_media lx_media in m_mediaList)
                    lx_media.savemediaToXml(lx_doc, lx_root);
            }
            lx_doc.Save(mediaFile);
        }

        #endregion

        #region status

        private string storeLine()
        {
            // Uses decimal gigabytes rounded down: 250,000,000,000 free bytes shows as 250. "00.0"
            // pads the percentage, so 7.5 shows as "07.5".
            return "Folder: " + is_storeFolder + " [" + (il_storeFree / 1000000000).ToString() + "/" + (il_storeCapacity / 1000000000).ToString() + "GB]  :  " + id_storePercentFree.ToString("00.0") + "% Free";
        }

        /// <summary>
        /// One row per record: source, target and state, in the skin colours of its state.
        /// </summary>
        private ListViewItem[] statusRows()
        {
            // Read once, so every row uses the same skin.
            Options lx_options = ix_options;
            lock (ix_listLock)
            {
                ListViewItem[] lx_rows = new ListViewItem[m_mediaList.Count];
                for (int idx = 0; idx < m_mediaList.Count; idx++)
                {
                    tbl_media lx_media = m_mediaList[idx];
                    ListViewItem lx_row = new ListViewItem(new string[] {
                        Path.Combine(lx_media.srcFolder, lx_media.srcFilename),
                        (lx_media.tgtFilename == "") ? "" : Path.Combine(lx_media.tgtFolder, lx_media.tgtFilename),
                        lx_media.state.ToString() });

                    // AS_PENDING, AS_RESUBMIT and AS_PROCESSING share the queued colours. Any
                    // state not listed here falls to the default colours.
                    switch (lx_media.state)
                    {
                        case tbl_media.mediaState.AS_NEW:
                            lx_row.ForeColor = lx_options.skin_srcNewForeColour;
                            lx_row.BackColor = lx_options.skin_srcNewBackColour;
                            break;
                        case tbl_media.mediaState.AS_PENDING:
                        case tbl_media.mediaState.AS_RESUBMIT:
                        case tbl_media.mediaState.AS_PROCESSING:
                            lx_row.ForeColor = lx_options.skin_tgtQueuedForeColour;
                            lx_row.BackColor = lx_options.skin_tgtQueuedBackColour;
                            break;
                        case tbl_media.mediaState.AS_PROCESSERROR:
                            lx_row.ForeColor = lx_options.skin_tgtErrorForeColour;
                            lx_row.BackColor = lx_options.skin_tgtErrorBackColour;
                            break;
                        case tbl_media.mediaState.AS_FINISHED:
                            lx_row.ForeColor = lx_options.skin_tgtFinishedForeColour;
                            lx_row.BackColor = lx_options.skin_tgtFinishedBackColour;
                            break;
                        case tbl_media.mediaState.AS_FINISHEDREMOVED:
                            lx_row.ForeColor = lx_options.skin_srcFinishedForeColour;
                            lx_row.BackColor = lx_options.skin_srcFinishedBackColour;
                            break;
                        default:
                            lx_row.ForeColor = lx_options.skin_tgtNewForeColour;
                            lx_row.BackColor = lx_options.skin_tgtNewBackColour;
                            break;
                    }
                    lx_rows[idx] = lx_row;
                }
                return lx_rows;
            }
        }

        #endregion
    }

    /// <summary>
    /// The status window: the store line and one row per tracked recording.
    /// </summary>
    class wStatus : Form
    {
        private Label labelStore;
        internal ListView listMedia;

        public wStatus(bool bRemote)
        {
            InitializeComponent();
            if (bRemote)
                Text = Text + " :: REMOTE";
        }

        /// <summary>
        /// Replaces all rows at once. BeginUpdate and EndUpdate hold back redrawing until the new
        /// rows are in.
        /// </summary>
        public void wf_update(string as_store, ListViewItem[] ax_rows)
        {
            labelStore.Text = as_store;
            listMedia.BeginUpdate();
            listMedia.Items.Clear();
            listMedia.Items.AddRange(ax_rows);
            listMedia.EndUpdate();
        }

        public void wf_show(bool bShow)
        {
            if (bShow)
            {
                Show();
                Activate();
            }
            else
                Hide();
        }

        // Closing by the user only hides the window, so it can be shown again.
        private void wStatus_FormClosing(object sender, FormClosingEventArgs e)
        {
            // Only a close by the user is turned into a hide. Closes for other reasons, such as
            // application exit, go ahead.
            if (e.CloseReason == CloseReason.UserClosing)
            {
                e.Cancel = true;
                Hide();
            }
        }

        /// <summary>
        /// listMedia is added before labelStore, so the label is docked to the top first and the
        /// Fill list takes only the space below it.
        /// </summary>
        private void InitializeComponent()
        {
            labelStore = new Label();
            listMedia = new ListView();
            SuspendLayout();
            // 
            // labelStore
            // 
            labelStore.Dock = DockStyle.Top;
            labelStore.Font = new Font("Arial", 9.75F, FontStyle.Bold, GraphicsUnit.Point, 0);
            labelStore.Name = "labelStore";
            labelStore.Size = new Size(760, 28);
            labelStore.TextAlign = ContentAlignment.MiddleLeft;
            // 
            // listMedia
            // 
            listMedia.Columns.Add("Source", 320);
            listMedia.Columns.Add("Target", 320);
            listMedia.Columns.Add("State", 110);
            listMedia.Dock = DockStyle.Fill;
            listMedia.FullRowSelect = true;
            listMedia.Name = "listMedia";
            listMedia.View = View.Details;
            // 
            // wStatus
            // 
            ClientSize = new Size(780, 320);
            Controls.Add(listMedia);
            Controls.Add(labelStore);
            Name = "wStatus";
            ShowInTaskbar = false;
            StartPosition = FormStartPosition.CenterScreen;
            Text = "Copy Agent :: Status";
            FormClosing += new FormClosingEventHandler(wStatus_FormClosing);
            ResumeLayout(false);
        }
    }
}
