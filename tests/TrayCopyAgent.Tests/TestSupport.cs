using System;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using Xunit;

// The tests share the working directory and the registry key of the program.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace TrayCopyAgent.Tests
{
    /// <summary>
    /// A working folder with watch/ and target/ beside the media list and the log. It is the
    /// working directory while it lives, so Options.varBasePath points at it.
    /// </summary>
    sealed class Sandbox : IDisposable
    {
        public readonly string Root;
        public readonly string Watch;
        public readonly string Target;
        private readonly string m_previous;

        public Sandbox()
        {
            Root = Path.Combine(Path.GetTempPath(), "tca-" + Guid.NewGuid().ToString("N").Substring(0, 8));
            Watch = Directory.CreateDirectory(Path.Combine(Root, "watch")).FullName;
            Target = Directory.CreateDirectory(Path.Combine(Root, "target")).FullName;
            m_previous = Directory.GetCurrentDirectory();
            Directory.SetCurrentDirectory(Root);
        }

        /// <summary>
        /// Settings for a copy of watch/ into target/ with scans only when a test calls them.
        /// </summary>
        public Options CopyOptions()
        {
            Options lx_options = new Options();
            lx_options.gs_monitorFolder = Watch;
            lx_options.gs_targetFolder = Target;
            lx_options.gb_mode_transcode = false;
            lx_options.scheduleDelayDefault = 3600;
            return lx_options;
        }

        public string Write(string as_name, int ai_bytes)
        {
            string ls_path = Path.Combine(Watch, as_name);
            Directory.CreateDirectory(Path.GetDirectoryName(ls_path));
            File.WriteAllBytes(ls_path, new byte[ai_bytes]);
            return ls_path;
        }

        public void Dispose()
        {
            Directory.SetCurrentDirectory(m_previous);
            try { Directory.Delete(Root, true); } catch (IOException) { }
        }
    }

    /// <summary>
    /// Keeps the program's own settings: they are read at the start and written back at the end.
    /// </summary>
    sealed class RegistryScope : IDisposable
    {
        private readonly Options m_saved = new Options();

        public RegistryScope()
        {
            m_saved.loadREG();
        }

        /// <summary>
        /// Writes the settings that ProcessIcon reads when it is made.
        /// </summary>
        public void Store(string as_monitorFolder, string as_targetFolder)
        {
            Options lx_options = new Options();
            lx_options.loadREG();
            lx_options.gs_monitorFolder = as_monitorFolder;
            lx_options.gs_targetFolder = as_targetFolder;
            lx_options.gb_alarm_freeSpace = false;
            lx_options.saveREG();
        }

        public void Dispose()
        {
            m_saved.saveREG();
        }
    }

    static class Ui
    {
        /// <summary>
        /// Handles this thread's window messages until the condition holds or the time is up.
        /// </summary>
        public static bool PumpUntil(Func<bool> condition, int ai_timeoutMs = 20000)
        {
            Stopwatch lx_watch = Stopwatch.StartNew();
            while (!condition())
            {
                if (lx_watch.ElapsedMilliseconds > ai_timeoutMs)
                    return false;
                Application.DoEvents();
                Thread.Sleep(20);
            }
            return true;
        }

        public static T Field<T>(object ax_owner, string as_name)
        {
            return (T)ax_owner.GetType().GetField(as_name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(ax_owner);
        }

        public static T Control<T>(Control ax_form, string as_name) where T : Control
        {
            return (T)ax_form.Controls.Find(as_name, true)[0];
        }

        /// <summary>
        /// Runs Debian's ffmpeg or ffprobe and returns what it printed.
        /// </summary>
        public static string Run(string as_program, string as_arguments)
        {
            ProcessStartInfo lx_info = new ProcessStartInfo(as_program, as_arguments);
            lx_info.UseShellExecute = false;
            lx_info.RedirectStandardOutput = true;
            lx_info.RedirectStandardError = true;
            using (Process lx_process = Process.Start(lx_info))
            {
                string ls_output = lx_process.StandardOutput.ReadToEnd();
                lx_process.StandardError.ReadToEnd();
                lx_process.WaitForExit();
                Assert.True(lx_process.ExitCode == 0, as_program + " " + as_arguments);
                return ls_output.Trim();
            }
        }
    }
}
