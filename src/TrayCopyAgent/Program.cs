using System;
using System.Windows.Forms;

namespace TrayCopyAgent
{
    static class Program
    {
        /// <summary>
        /// The main entry point. "-remote LOCAL REMOTE" puts the agent under the recorder's
        /// control, REMOTE being the recorder's id that names the shared-memory slot.
        /// </summary>
        [STAThread]
        static void Main(string[] args)
        {
            bool bRemote = false;
            int hWndLocal = 0;
            IntPtr hWndRemote = IntPtr.Zero;

            if (args.Length >= 3 && args[0] == "-remote")
            {
                bRemote = true;
                hWndLocal = Int32.Parse(args[1]);
                hWndRemote = new IntPtr(Int64.Parse(args[2]));
            }

            Application.EnableVisualStyles();

            using (ProcessIcon pi = new ProcessIcon(bRemote, hWndLocal, hWndRemote))
            {
                pi.Display();

                // The recorder's requests are only listened for when it started the agent.
                RemoteListener listener = null;
                if (bRemote)
                    listener = new RemoteListener(pi, hWndRemote);

                // Make sure the application runs!
                Application.Run();
                if (listener != null)
                    listener.Dispose();
            }
        }
    }
}
