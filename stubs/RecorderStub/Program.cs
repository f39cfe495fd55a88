// STAND-IN for the recorder (the DVR, PRILATO), the host program that starts the agent and drives
// it through the shared-memory slot in src/PelnoVo. It is not the recorder: it starts the agent,
// sends the requests named on its command line one at a time and prints each reply.
//
// Under Mono a named memory map is shared only inside one process, so the agent's entry point runs
// here, with "-remote 0 ID" on an STA thread of its own, ID being this process's id.
//
//   RecorderStub.exe getFolder setFolder=/path getTypes setTypes=mp4 getMethod setMethod=SpaceMonitored
//                    run pause stop status message=Title|Text quit
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Threading;
using PelnoVo;
using TrayCopyAgent;

namespace RecorderStub
{
    static class Program
    {
        const int REPLY_TIMEOUT_MS = 10000;

        static readonly Dictionary<string, int> gx_requests = new Dictionary<string, int>
        {
            { "getFolder", (int)eAgentRequest.AQ_GET_FOLDER },
            { "setFolder", (int)eAgentRequest.AQ_SET_FOLDER },
            { "getTypes", (int)eAgentRequest.AQ_GET_TYPES },
            { "setTypes", (int)eAgentRequest.AQ_SET_TYPES },
            { "getMethod", (int)eAgentRequest.AQ_GET_METHOD },
            { "setMethod", (int)eAgentRequest.AQ_SET_METHOD },
            { "run", (int)eAgentRequest.AQ_RUN },
            { "pause", (int)eAgentRequest.AQ_PAUSE },
            { "stop", (int)eAgentRequest.AQ_STOP },
            { "status", (int)eAgentRequest.AQ_STATUS },
            { "message", (int)eAgentRequest.AQ_MESSAGE },
            { "quit", (int)MnetQueueCommand.MNQ_QUIT }
        };

        static int Main(string[] args)
        {
            string ls_id = Process.GetCurrentProcess().Id.ToString();
            prilatoSHM lx_shm = new prilatoSHM(new IntPtr(Int64.Parse(ls_id)));

            Thread lx_agent = new Thread(() =>
                typeof(ProcessIcon).Assembly.EntryPoint.Invoke(null, new object[] { new string[] { "-remote", "0", ls_id } }));
            lx_agent.SetApartmentState(ApartmentState.STA);
            lx_agent.Start();

            // The agent clears the slot when its listener opens it, so the first status request is
            // sent again until it is answered.
            string ls_reply = null;
            for (int idx = 0; idx < 30 && ls_reply == null; idx++)
                ls_reply = request(lx_shm, (int)eAgentRequest.AQ_STATUS, "", "", 1000);
            if (ls_reply == null)
            {
                Console.WriteLine("the agent does not answer");
                return 1;
            }
            Console.WriteLine("agent started, status " + ls_reply);

            foreach (string ls_arg in args)
            {
                string[] lx_parts = ls_arg.Split(new char[] { '=' }, 2);
                if (!gx_requests.ContainsKey(lx_parts[0]))
                {
                    Console.WriteLine(ls_arg + " : unknown request");
                    return 2;
                }
                string[] lx_values = ((lx_parts.Length > 1) ? lx_parts[1] : "").Split(new char[] { '|' }, 2);

                ls_reply = request(lx_shm, gx_requests[lx_parts[0]], lx_values[0], (lx_values.Length > 1) ? lx_values[1] : "", REPLY_TIMEOUT_MS);
                Console.WriteLine(ls_arg + " -> " + (ls_reply ?? "(no reply)"));
            }

            // The process ends with the agent: after quit, or when the agent is exited from its menu.
            lx_agent.Join();
            lx_shm.Dispose();
            Console.WriteLine("agent ended");
            return 0;
        }

        /// <summary>
        /// Sends one request and waits for the reply with the same id. Reading the slot also takes
        /// the request off it while the agent has not collected it yet, so that is written back.
        /// </summary>
        static string request(prilatoSHM ax_shm, int ai_id, string as_arg1, string as_arg2, int ai_timeoutMs)
        {
            ax_shm.setStrings(ai_id, false, as_arg1, as_arg2);

            DateTime lx_until = DateTime.Now.AddMilliseconds(ai_timeoutMs);
            while (DateTime.Now < lx_until)
            {
                Thread.Sleep(50);

                bool lb_toPRILATO = false;
                Int32 li_id = 0;
                string ls_arg1 = "";
                string ls_arg2 = "";
                if (ax_shm.receiveMessage(ref lb_toPRILATO, ref li_id, ref ls_arg1, ref ls_arg2))
                {
                    if (lb_toPRILATO && li_id == ai_id)
                        return ls_arg1;
                    ax_shm.setStrings(li_id, lb_toPRILATO, ls_arg1, ls_arg2);
                }
            }
            return null;
        }
    }
}
