/*
 * Tests the Options settings store against a scratch registry key under the current user: a full
 * save and reload, a save of one named setting, a backup that loadREG restores once, and the
 * parsing of colour text. Each test reads back through Load, a fresh Options loaded from that key,
 * so the assertions see only what reached the registry. Dispose runs after each test and removes
 * the key and its backup sibling, so no test sees values left by another.
 */
using System;
using System.Drawing;
using Microsoft.Win32;
using Xunit;

namespace TrayCopyAgent.Tests
{
    public class OptionsTests : IDisposable
    {
        /// <summary>
        /// Load hands this key to loadREG, and the round trip shows that saveREG then writes back
        /// to the same key.
        /// </summary>
        private const string TEST_BASE = @"Software\PelnoVo\PRILATO.TEST";

        public void Dispose()
        {
            Registry.CurrentUser.DeleteSubKeyTree(TEST_BASE, false);
            // Also removes the sibling key with the .BAK suffix; the false argument makes a
            // missing key no error.
            Registry.CurrentUser.DeleteSubKeyTree(TEST_BASE + ".BAK", false);
        }

        private static Options Load()
        {
            Options lx_options = new Options();
            lx_options.loadREG("HKCU", TEST_BASE);
            return lx_options;
        }

        [Fact]
        public void SettingsRoundTripThroughTheRegistry()
        {
            Options lx_options = Load();
            lx_options.gs_monitorFolder = "/rec/in";
            lx_options.gs_targetFolder = "/rec/out";
            lx_options.gb_monitor_mp4 = false;
            lx_options.gb_mode_transcode = false;
            lx_options.gi_batchSize = 9;
            lx_options.gs_enc_hwassist = "cuda";
            lx_options.gi_enc_res = 720;
            lx_options.gb_alarm_freeSpace = true;
            // All eight values go through one saveREG and are checked on a separate instance, not
            // on the one that set them.
            lx_options.saveREG();

            Options lx_read = Load();
            Assert.Equal("/rec/in", lx_read.gs_monitorFolder);
            Assert.Equal("/rec/out", lx_read.gs_targetFolder);
            Assert.False(lx_read.gb_monitor_mp4);
            Assert.False(lx_read.gb_mode_transcode);
            Assert.Equal(9, lx_read.gi_batchSize);
            Assert.Equal("cuda", lx_read.gs_enc_hwassist);
            Assert.Equal(720, lx_read.gi_enc_res);
            Assert.True(lx_read.gb_alarm_freeSpace);

            // saveOption writes the one setting it names.
            lx_read.gs_targetFolder = "/rec/other";
            // Quality is changed in memory but not named to saveOption, so the reload still reads
            // 0 for it.
            lx_read.gi_enc_quality = 23;
            lx_read.saveOption("targetFolder");
            Assert.Equal("/rec/other", Load().gs_targetFolder);
            Assert.Equal(0, Load().gi_enc_quality);

            // A DWORD with the high bit set reads back as its unsigned value.
            Registry.SetValue(@"HKEY_CURRENT_USER\" + TEST_BASE, "dw", unchecked((int)0x80000001), RegistryValueKind.DWord);
            // The unchecked cast stores 0x80000001 as the int -2147483647; getDWORD must return
            // 2147483649, not a negative number.
            Assert.Equal(0x80000001UL, ZENMEREXRegistry.getDWORD("HKCU", TEST_BASE, "dw"));
        }

        [Fact]
        public void MarkedBackupIsRestoredOnceByLoadREG()
        {
            Options lx_options = Load();
            lx_options.gs_targetFolder = "/backup";
            // The backup taken here holds /backup and stays marked in use until a load restores
            // it.
            lx_options.saveRegBackup();
            lx_options.gs_targetFolder = "/main";
            lx_options.saveREG();

            // A second backup does not overwrite the one still marked in use.
            lx_options.saveRegBackup();

            Options lx_restored = Load();
            Assert.Equal("/main", lx_restored.gs_targetFolder);
            // The no-argument loadREG restores the marked backup, and the next Load also reads
            // /backup, so the restore is written back to the key.
            lx_restored.loadREG();
            Assert.Equal("/backup", lx_restored.gs_targetFolder);
            Assert.Equal("/backup", Load().gs_targetFolder);

            Options lx_later = Load();
            lx_later.gs_targetFolder = "/later";
            lx_later.saveREG();
            // After a new save, loadREG keeps /later, so the backup was restored only once.
            lx_later.loadREG();
            Assert.Equal("/later", lx_later.gs_targetFolder);
        }

        /// <summary>
        /// Olive is the fallback passed in; empty text, a channel outside 0 to 255, two channels,
        /// non-numbers, unknown names and "Empty" all give it.
        /// </summary>
        [Theory]
        [InlineData("", "Olive")]
        [InlineData("rgb(255,128,0)", "255,128,0")]
        [InlineData("RGB( 1, 2, 3)", "1,2,3")]
        [InlineData("rgb(256,0,0)", "Olive")]
        [InlineData("rgb(-1,0,0)", "Olive")]
        [InlineData("rgb(1,2)", "Olive")]
        [InlineData("rgb(a,b,c)", "Olive")]
        [InlineData("Red", "Red")]
        [InlineData("WindowText", "WindowText")]
        [InlineData("NoSuchColour", "Olive")]
        [InlineData("Empty", "Olive")]
        public void GetColourReadsThreeFormsAndFallsBack(string as_text, string as_expected)
        {
            Color lc_colour = new Options().f_getColour(as_text, Color.Olive);

            // A comma in the expected text selects a check of the three channels; otherwise the
            // colour's name is compared, which covers named and system colours.
            if (as_expected.Contains(","))
                Assert.Equal(as_expected, lc_colour.R + "," + lc_colour.G + "," + lc_colour.B);
            else
                Assert.Equal(as_expected, lc_colour.Name);
        }
    }
}
