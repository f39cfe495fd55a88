/*
 * Builds ProcessIcon from settings written into the program's own registry key and checks its
 * status at start, the free-space alarm window, and the About box. RegistryScope saves that key's
 * settings first and writes them back on dispose. StatusAtStart stores the two folders, makes and
 * shows the icon, reads m_getStatus and stops the icon before it is disposed. The alarm test sends
 * cwCallback events and pumps window messages to see whether the alarm window appears.
 */
using System;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using Xunit;

namespace TrayCopyAgent.Tests
{
    public class StartTests
    {
        /// <summary>
        /// Each call builds its own icon so that only the stored folders and any marker file decide
        /// the status.
        /// </summary>
        private static int StatusAtStart(string as_monitorFolder, string as_targetFolder)
        {
            using (RegistryScope lx_registry = new RegistryScope())
            {
                lx_registry.Store(as_monitorFolder, as_targetFolder);
                using (ProcessIcon lx_icon = new ProcessIcon(false, 0, IntPtr.Zero))
                {
                    lx_icon.Display();
                    int li_status = lx_icon.m_getStatus();
                    lx_icon.m_stop();
                    return li_status;
                }
            }
        }

        [Fact]
        public void StartTellsNotConfiguredPausedAndActiveApart()
        {
            using (Sandbox lx_box = new Sandbox())
            {
                // With both folders empty the status is 0; with the two existing sandbox folders
                // it is 1.
                Assert.Equal(0, StatusAtStart("", ""));
                Assert.Equal(1, StatusAtStart(lx_box.Watch, lx_box.Target));
                // A watch folder nested under a 60-character name still gives 1.
                string ls_long = Directory.CreateDirectory(Path.Combine(lx_box.Watch, new string('r', 60))).FullName;
                Assert.Equal(1, StatusAtStart(ls_long, lx_box.Target));

                // An empty ____TCA.RUN file in the watch folder is enough to make the start status
                // 2.
                File.WriteAllText(Path.Combine(lx_box.Watch, "____TCA.RUN"), "");
                Assert.Equal(2, StatusAtStart(lx_box.Watch, lx_box.Target));
            }
        }

        [Fact]
        public void AlarmWindowAppearsOnNoRoomOnlyWithTheAlarmOn()
        {
            using (Sandbox lx_box = new Sandbox())
            using (RegistryScope lx_registry = new RegistryScope())
            {
                lx_registry.Store(lx_box.Watch, lx_box.Target);
                using (ProcessIcon lx_icon = new ProcessIcon(false, 0, IntPtr.Zero))
                {
                    lx_icon.Display();
                    // The alarm form is private, so it is read by reflection.
                    wAlarm lx_alarm = Ui.Field<wAlarm>(lx_icon, "m_AlarmWindow");

                    // Store turned the free-space alarm off, so a NO ROOM failure shows nothing
                    // within 500 ms.
                    lx_icon.cwCallback(CopyWorker.eWorkerState.wStoreCopyFailed, "NO ROOM", "a.mp4");
                    Assert.False(Ui.PumpUntil(() => lx_alarm.Visible, 500));

                    // Setting monitoredMethod to "SpaceMonitored" turns the alarm on, and the same
                    // failure now shows the window.
                    lx_icon.monitoredMethod = "SpaceMonitored";
                    lx_icon.cwCallback(CopyWorker.eWorkerState.wStoreCopyFailed, "NO ROOM", "a.mp4");
                    Assert.True(Ui.PumpUntil(() => lx_alarm.Visible));

                    Ui.Control<Button>(lx_alarm, "buttonOK").PerformClick();
                    Assert.False(lx_alarm.Visible);
                    // Once OK has closed the window, another NO ROOM failure does not show it
                    // again.
                    lx_icon.cwCallback(CopyWorker.eWorkerState.wStoreCopyFailed, "NO ROOM", "a.mp4");
                    Assert.False(Ui.PumpUntil(() => lx_alarm.Visible, 500));

                    // A finished copy re-arms the alarm, so the next NO ROOM failure shows the
                    // window again.
                    lx_icon.cwCallback(CopyWorker.eWorkerState.wStoreCopyFinished, "", "b.mp4");
                    lx_icon.cwCallback(CopyWorker.eWorkerState.wStoreCopyFailed, "NO ROOM", "a.mp4");
                    Assert.True(Ui.PumpUntil(() => lx_alarm.Visible));
                    lx_icon.m_stop();
                }
            }
        }

        [Fact]
        public void AboutShowsTheProductAndItsImages()
        {
            Options lx_options = new Options();
            // The true argument appears in the title as the " :: REMOTE" suffix.
            using (AboutBox lx_about = new AboutBox(ref lx_options, true))
            {
                Assert.Equal("About Copy Agent :: REMOTE", lx_about.Text);
                Assert.Equal("Copy Agent", Ui.Control<Label>(lx_about, "labelProductName").Text);
                Assert.Equal("1.2.2", Ui.Control<Label>(lx_about, "labelProductVersion").Text);
                Assert.Equal("PelnoVo Ltd", Ui.Control<Label>(lx_about, "labelVendor").Text);
                Assert.Equal("(C) 2024", Ui.Control<Label>(lx_about, "labelCopyright").Text);
                // The non-null checks show that the form icon and both pictures loaded.
                Assert.NotNull(lx_about.Icon);
                Assert.NotNull(Ui.Control<PictureBox>(lx_about, "pictureBox1").Image);
                Assert.NotNull(Ui.Control<PictureBox>(lx_about, "pictureBox2").Image);
            }
        }
    }
}
