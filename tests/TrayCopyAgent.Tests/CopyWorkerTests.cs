/*
 * Tests CopyWorker from outside, through its states and the files it writes. Each test builds
 * Options from a fresh Sandbox, starts a worker, and records every state sent to stateChange in
 * m_states. Most tests drive the worker by calling scan directly, and one pumps UI messages so the
 * worker's own schedule does the scanning. The checks count recorded states and inspect the target
 * folder, the media list file CONST_MEDIA_FILE and the CSV log. A recording is copied only once a
 * later scan finds it unchanged, so most tests scan twice before expecting a copy.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Xunit;

namespace TrayCopyAgent.Tests
{
    public class CopyWorkerTests : IDisposable
    {
        private readonly Sandbox m_box = new Sandbox();
        private readonly List<CopyWorker.eWorkerState> m_states = new List<CopyWorker.eWorkerState>();

        public void Dispose()
        {
            m_box.Dispose();
        }

        private CopyWorker Start(Options ax_options)
        {
            CopyWorker lx_worker = new CopyWorker(ax_options, false);
            // The handler is attached before run, so states raised during run are recorded as
            // well; run must return true.
            lx_worker.stateChange += (state, message, obj) => m_states.Add(state);
            Assert.True(lx_worker.run());
            return lx_worker;
        }

        private int Count(CopyWorker.eWorkerState ae_state)
        {
            return m_states.Count(state => state == ae_state);
        }

        private bool Copied(string as_name)
        {
            return File.Exists(Path.Combine(m_box.Target, as_name));
        }

        [Fact]
        public void RunCopiesEachSettledRecordingOnItsOwnScans()
        {
            Options lx_options = m_box.CopyOptions();
            // A schedule delay of 1 lets the worker scan on its own while PumpUntil processes UI
            // messages, until both recordings have raised wStoreCopyFinished.
            lx_options.scheduleDelayDefault = 1;
            string ls_first = m_box.Write("first.mp4", 5000);
            m_box.Write("second.mpg", 7000);

            CopyWorker lx_worker = Start(lx_options);
            Assert.True(Ui.PumpUntil(() => Count(CopyWorker.eWorkerState.wStoreCopyFinished) == 2));
            lx_worker.stop();

            Assert.Equal(File.ReadAllBytes(ls_first), File.ReadAllBytes(Path.Combine(m_box.Target, "first.mp4")));
            Assert.Equal(7000, new FileInfo(Path.Combine(m_box.Target, "second.mpg")).Length);
            // The source file is still there after copying.
            Assert.True(File.Exists(ls_first));
        }

        [Fact]
        public void TranscodeWritesAnMp4WithTheEncoderSettings()
        {
            // ffmpeg must be runnable; it writes a one-second 320x240 test clip as the source
            // recording.
            Ui.Run("ffmpeg", "-v error -f lavfi -i testsrc=duration=1:size=320x240:rate=25 \"" + Path.Combine(m_box.Watch, "clip.mpg") + "\"");
            Options lx_options = m_box.CopyOptions();
            lx_options.gb_mode_transcode = true;
            lx_options.gb_enc_h265 = true;
            lx_options.gi_enc_res = 120;
            lx_options.gi_enc_quality = 30;
            lx_options.gs_enc_hwassist = "NONE";

            CopyWorker lx_worker = Start(lx_options);
            lx_worker.scan();
            lx_worker.scan();

            Assert.Equal(1, Count(CopyWorker.eWorkerState.wStoreCopyFinished));
            // With h265 and a resolution of 120, the output is an HEVC mp4 whose width keeps the
            // 4:3 ratio: 320 * 120 / 240 = 160.
            Assert.Equal("hevc,160,120", Ui.Run("ffprobe", "-v error -select_streams v -show_entries stream=codec_name,width,height -of csv=p=0 \"" + Path.Combine(m_box.Target, "clip.mp4") + "\""));
        }

        [Fact]
        public void FfmpegArgumentsFollowTheEncoderSettings()
        {
            Options lx_options = m_box.CopyOptions();
            // With resolution 0 and the sandbox defaults, no scale or crf option appears and
            // hwaccel is auto.
            lx_options.gi_enc_res = 0;
            Assert.Equal("-y -nostdin -hwaccel auto -i \"in.mpg\" -c:v libx264 -c:a aac -progress pipe:1 -nostats \"out.mp4\"",
                         CopyWorker.ffmpegArguments(lx_options, "in.mpg", "out.mp4"));

            lx_options.gs_enc_hwassist = "vaapi";
            lx_options.gi_enc_res = 720;
            lx_options.gi_enc_quality = 28;
            // vaapi becomes "-hwaccel vaapi", 720 becomes "scale=-2:720" (ffmpeg picks an even
            // width that keeps the aspect ratio), and quality 28 becomes "-crf 28".
            Assert.Equal("-y -nostdin -hwaccel vaapi -i \"in.mpg\" -c:v libx264 -vf scale=-2:720 -crf 28 -c:a aac -progress pipe:1 -nostats \"out.mp4\"",
                         CopyWorker.ffmpegArguments(lx_options, "in.mpg", "out.mp4"));
        }

        [Fact]
        public void FailedTranscodeIsAnErrorInTheLogAndLeavesNoTarget()
        {
            m_box.Write("broken.mp4", 3000);
            Options lx_options = m_box.CopyOptions();
            lx_options.gb_mode_transcode = true;
            lx_options.gb_log_enable = true;

            CopyWorker lx_worker = Start(lx_options);
            lx_worker.scan();
            lx_worker.scan();
            lx_worker.scan();
            lx_worker.stop();

            // The 3000-byte file cannot be transcoded. It raises one wStoreCopyError, leaves no
            // target file, and is stored with state 99 in the media list.
            Assert.Equal(1, Count(CopyWorker.eWorkerState.wStoreCopyError));
            Assert.False(Copied("broken.mp4"));
            Assert.Contains("state=\"99\"", File.ReadAllText(CopyWorker.CONST_MEDIA_FILE));

            // Without "log all" only the errors are written.
            string ls_log = File.ReadAllText(Directory.GetFiles(m_box.Root, "CopyAgent_*.csv").Single());
            Assert.Contains(",ERR,COPY,wStoreCopyError,", ls_log);
            Assert.DoesNotContain("wRun", ls_log);
        }

        [Fact]
        public void StatusWindowListsEveryRecordingInItsSkinColours()
        {
            m_box.Write("done.mp4", 100);
            Options lx_options = m_box.CopyOptions();
            CopyWorker lx_worker = Start(lx_options);
            // Two scans copy done.mp4; fresh.mp4 is written afterwards and scanned only once, so
            // it is still new.
            lx_worker.scan();
            lx_worker.scan();
            m_box.Write("fresh.mp4", 100);
            lx_worker.scan();

            lx_worker.showStatus(true);
            // The status window is a private field, read through Ui.Field.
            Form lx_window = Ui.Field<Form>(lx_worker, "m_statusWindow");
            ListView lx_list = Ui.Control<ListView>(lx_window, "listMedia");
            Assert.True(lx_window.Visible);
            Assert.Equal(2, lx_list.Items.Count);

            ListViewItem lx_done = lx_list.Items[0];
            Assert.Equal(Path.Combine(m_box.Target, "done.mp4"), lx_done.SubItems[1].Text);
            Assert.Equal("AS_FINISHED", lx_done.SubItems[2].Text);
            // Rows follow the scan order. A finished row shows the target path and takes its back
            // colour from the skin options.
            Assert.Equal(lx_options.skin_tgtFinishedBackColour, lx_done.BackColor);
            Assert.Equal("AS_NEW", lx_list.Items[1].SubItems[2].Text);
            Assert.Equal(lx_options.skin_srcNewBackColour, lx_list.Items[1].BackColor);

            lx_worker.showStatus(false);
            Assert.False(lx_window.Visible);
        }

        [Fact]
        public void StoreReportGivesTheTargetDriveOrAnError()
        {
            Options lx_options = m_box.CopyOptions();
            CopyWorker lx_worker = Start(lx_options);
            lx_worker.scan();

            // A single scan reports the store once, with the target folder and figures taken from
            // the target's drive.
            Assert.Equal(1, Count(CopyWorker.eWorkerState.wStoreQueryResult));
            Assert.Equal(m_box.Target, lx_worker.storeFolder);
            Assert.Equal(new DriveInfo(m_box.Target).TotalSize, lx_worker.storeCapacity);
            Assert.InRange(lx_worker.storeFree, 1, lx_worker.storeCapacity);
            Assert.InRange(lx_worker.storePercentFree, 0.0, 100.0);

            // Once the target folder is gone, the next scan raises wStoreQueryError instead.
            Directory.Delete(m_box.Target);
            lx_worker.scan();
            Assert.Equal(1, Count(CopyWorker.eWorkerState.wStoreQueryError));
        }

        [Fact]
        public void FinishedRecordingsAreNotCopiedAgainAfterARestart()
        {
            m_box.Write("kept.mp4", 100);
            Assert.True(new tbl_media(true, m_box.Watch, "kept.mp4").dirty);
            CopyWorker lx_first = Start(m_box.CopyOptions());
            lx_first.scan();
            lx_first.scan();
            // close writes the media list, which the second worker reads on start.
            lx_first.close();
            Assert.Equal(1, Count(CopyWorker.eWorkerState.wStoreCopyStarted));
            Assert.Contains("<mediaList>", File.ReadAllText(CopyWorker.CONST_MEDIA_FILE));

            CopyWorker lx_second = Start(m_box.CopyOptions());
            lx_second.scan();
            lx_second.scan();
            // m_states is shared by both workers, so a count still at 1 means the second worker
            // started no copy of the finished recording.
            Assert.Equal(1, Count(CopyWorker.eWorkerState.wStoreCopyStarted));
        }

        [Fact]
        public void PauseAndStopStartNoCopies()
        {
            m_box.Write("held.mp4", 100);
            CopyWorker lx_worker = Start(m_box.CopyOptions());
            // This first scan sees the file, so two further scans would copy it if the worker were
            // running.
            lx_worker.scan();

            Assert.True(lx_worker.pause());
            lx_worker.scan();
            lx_worker.scan();
            Assert.True(lx_worker.isOpen);
            Assert.False(Copied("held.mp4"));

            // After stop, the next scan closes the worker, and wQuit is the last state raised.
            lx_worker.stop();
            lx_worker.scan();
            Assert.False(lx_worker.isOpen);
            Assert.Equal(CopyWorker.eWorkerState.wQuit, m_states.Last());
            Assert.False(Copied("held.mp4"));
        }

        [Fact]
        public void GrowingRecordingWaitsUntilItSettles()
        {
            string ls_file = m_box.Write("growing.mp4", 100);
            CopyWorker lx_worker = Start(m_box.CopyOptions());
            lx_worker.scan();
            File.AppendAllText(ls_file, "more");
            // The scan after the append finds a new size, so the file is not yet settled.
            lx_worker.scan();
            Assert.False(Copied("growing.mp4"));

            lx_worker.scan();
            // The next scan finds the size unchanged and copies all 104 bytes.
            Assert.Equal(104, new FileInfo(Path.Combine(m_box.Target, "growing.mp4")).Length);
        }

        [Fact]
        public void BatchModeCopiesAtMostTheBatchSizePerScan()
        {
            m_box.Write("a.mp4", 10);
            m_box.Write("b.mp4", 10);
            m_box.Write("c.mp4", 10);
            Options lx_options = m_box.CopyOptions();
            lx_options.gb_mode_batch = true;
            lx_options.gi_batchSize = 2;

            CopyWorker lx_worker = Start(lx_options);
            lx_worker.scan();
            lx_worker.scan();
            // With a batch size of 2, the scan that could copy all three files copies only two;
            // the third follows on the next scan.
            Assert.Equal(2, Directory.GetFiles(m_box.Target).Length);
            lx_worker.scan();
            Assert.Equal(3, Directory.GetFiles(m_box.Target).Length);
        }

        [Fact]
        public void TypeSwitchesAndSubfoldersChooseWhatIsCopied()
        {
            m_box.Write("a.mp4", 10);
            m_box.Write("b.mpg", 10);
            m_box.Write("c.avi", 10);
            m_box.Write(Path.Combine("sub", "d.mpg"), 10);
            Options lx_options = m_box.CopyOptions();
            lx_options.gb_monitor_mp4 = false;

            CopyWorker lx_worker = Start(lx_options);
            lx_worker.scan();
            lx_worker.scan();
            // With mp4 off, only b.mpg is copied. The .avi file is never copied, and sub/d.mpg is
            // skipped while subfolders are off.
            Assert.Equal(new[] { "b.mpg" }, Directory.GetFiles(m_box.Target).Select(Path.GetFileName));

            lx_options.gb_monitor_subfolders = true;
            // updateConfig applies the changed options to the running worker. Two more scans then
            // copy d.mpg straight into the target root.
            lx_worker.updateConfig(lx_options);
            lx_worker.scan();
            lx_worker.scan();
            Assert.True(Copied("d.mpg"));
            Assert.False(Copied("a.mp4") || Copied("c.avi"));
        }

        [Fact]
        public void RunIsRefusedWithoutBothFolders()
        {
            Options lx_options = m_box.CopyOptions();
            lx_options.gs_monitorFolder = "";
            CopyWorker lx_worker = new CopyWorker(lx_options, false);
            // run is refused when the monitor folder is empty, and again when the target folder
            // does not exist; the worker stays closed.
            Assert.False(lx_worker.run());

            lx_options.gs_monitorFolder = m_box.Watch;
            lx_options.gs_targetFolder = Path.Combine(m_box.Root, "missing");
            Assert.False(lx_worker.run());
            Assert.False(lx_worker.isOpen);
        }

        [Fact]
        public void TargetWithoutRoomRaisesCopyFailedAndKeepsTheRecordingPending()
        {
            // A sparse file larger than the free space of the target's drive.
            using (FileStream lx_big = File.Create(Path.Combine(m_box.Watch, "big.mp4")))
                lx_big.SetLength(new DriveInfo(m_box.Target).AvailableFreeSpace + (1L << 32));

            CopyWorker lx_worker = Start(m_box.CopyOptions());
            lx_worker.scan();
            lx_worker.scan();
            lx_worker.stop();

            Assert.Equal(1, Count(CopyWorker.eWorkerState.wStoreCopyFailed));
            Assert.Equal(0, Count(CopyWorker.eWorkerState.wStoreCopyError));
            Assert.False(Copied("big.mp4"));
            // Lack of room raises wStoreCopyFailed rather than wStoreCopyError. The recording is
            // kept in the media list with state 1, unlike the state 99 given to a failed
            // transcode.
            Assert.Contains("state=\"1\"", File.ReadAllText(CopyWorker.CONST_MEDIA_FILE));
        }
    }
}
