/*
 * Tests the Configure dialog by driving its named controls. Each test builds Options from a fresh
 * Sandbox and opens the dialog on a CopyWorker made from those same options. It then edits
 * controls found by name through Ui.Control, presses OK or Cancel, and checks the options object
 * and the watch folder. xUnit disposes the class after each test, which disposes the Sandbox.
 */
using System;
using System.IO;
using System.Windows.Forms;
using Xunit;

namespace TrayCopyAgent.Tests
{
    public class ConfigureTests : IDisposable
    {
        private readonly Sandbox m_box = new Sandbox();

        public void Dispose()
        {
            m_box.Dispose();
        }

        private Configure Open(Options ax_options)
        {
            // Show rather than ShowDialog keeps the call from blocking, so the test can go on
            // setting controls and clicking buttons on the open dialog.
            Configure lx_dialog = new Configure(new CopyWorker(ax_options, false), ax_options, false, false);
            lx_dialog.Show();
            return lx_dialog;
        }

        [Fact]
        public void OkWritesTheControlsIntoTheOptionsAndTheAutoRunMarker()
        {
            Options lx_options = m_box.CopyOptions();
            // The monitor folder is emptied first, so after OK its value can only come from the
            // text box.
            lx_options.gs_monitorFolder = "";
            string ls_marker = Path.Combine(m_box.Watch, "____TCA.RUN");

            Configure lx_dialog = Open(lx_options);
            // The target text box is filled from the options when the dialog opens.
            Assert.Equal(m_box.Target, Ui.Control<TextBox>(lx_dialog, "textTargetFolder").Text);
            Ui.Control<TextBox>(lx_dialog, "textMonitorFolder").Text = m_box.Watch;
            Ui.Control<CheckBox>(lx_dialog, "checkMp4").Checked = false;
            Ui.Control<CheckBox>(lx_dialog, "checkAutoRun").Checked = true;
            Ui.Control<NumericUpDown>(lx_dialog, "numericBatchSize").Value = 7;
            Ui.Control<ComboBox>(lx_dialog, "comboHwAssist").Text = "NONE";
            // OK copies every edited control into the options and creates the ____TCA.RUN marker
            // in the watch folder because auto run is checked.
            Ui.Control<Button>(lx_dialog, "buttonOK").PerformClick();

            Assert.True(lx_dialog.bUpdated);
            Assert.Equal(m_box.Watch, lx_options.gs_monitorFolder);
            Assert.False(lx_options.gb_monitor_mp4);
            Assert.True(lx_options.gb_mode_autoRun);
            Assert.Equal(7, lx_options.gi_batchSize);
            Assert.Equal("NONE", lx_options.gs_enc_hwassist);
            Assert.True(File.Exists(ls_marker));

            // The same Options object is reopened, so the dialog starts from the values just
            // saved; unchecking auto run and pressing OK deletes the marker.
            lx_dialog = Open(lx_options);
            Ui.Control<CheckBox>(lx_dialog, "checkAutoRun").Checked = false;
            Ui.Control<Button>(lx_dialog, "buttonOK").PerformClick();
            Assert.False(File.Exists(ls_marker));
        }

        [Fact]
        public void CancelLeavesTheOptionsUntouched()
        {
            Options lx_options = m_box.CopyOptions();

            Configure lx_dialog = Open(lx_options);
            Ui.Control<TextBox>(lx_dialog, "textMonitorFolder").Text = "/elsewhere";
            Ui.Control<CheckBox>(lx_dialog, "checkTranscode").Checked = true;
            // Cancel leaves bUpdated false and keeps the monitor folder and the transcode flag at
            // their sandbox values.
            Ui.Control<Button>(lx_dialog, "buttonCancel").PerformClick();

            Assert.False(lx_dialog.bUpdated);
            Assert.Equal(m_box.Watch, lx_options.gs_monitorFolder);
            Assert.False(lx_options.gb_mode_transcode);
        }
    }
}
