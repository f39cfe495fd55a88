/*
 * Drives RemoteListener through the prilatoSHM slot picked by a recorder id. A test writes a
 * request into the slot as the recorder would, calls poll once, and reads the reply from the same
 * slot. Ask requires each reply to be addressed to the recorder and to carry the request's id. The
 * second test shows that a fresh slot and a message with both arguments empty read as not valid.
 */
using System;
using System.IO;
using PelnoVo;
using Xunit;

namespace TrayCopyAgent.Tests
{
    public class RemoteTests
    {
        /// <summary>
        /// A random id makes a slot left over from an earlier run unlikely; the second test uses
        /// this id plus one, so its slot is never written.
        /// </summary>
        private static readonly IntPtr gx_recorderId = new IntPtr(new Random().Next(100000, 900000));

        private static string Ask(prilatoSHM ax_recorder, RemoteListener ax_listener, eAgentRequest ae_request, string as_arg)
        {
            ax_recorder.setString((int)ae_request, false, as_arg);
            // A single poll must leave the reply, because receiveMessage is read right after it
            // with no waiting.
            ax_listener.poll();

            bool lb_toPRILATO = false;
            int li_id = 0;
            string ls_reply = "";
            string ls_second = "";
            Assert.True(ax_recorder.receiveMessage(ref lb_toPRILATO, ref li_id, ref ls_reply, ref ls_second));
            Assert.True(lb_toPRILATO);
            Assert.Equal((int)ae_request, li_id);
            return ls_reply;
        }

        [Fact]
        public void ListenerAnswersGetsSetsAndStatusThroughProcessIcon()
        {
            using (Sandbox lx_box = new Sandbox())
            using (RegistryScope lx_registry = new RegistryScope())
            {
                // The folders are stored before ProcessIcon is made, since it reads the settings
                // at construction.
                lx_registry.Store(lx_box.Watch, lx_box.Target);
                using (ProcessIcon lx_icon = new ProcessIcon(true, 0, gx_recorderId))
                {
                    lx_icon.Display();
                    RemoteListener lx_listener = new RemoteListener(lx_icon, gx_recorderId);
                    prilatoSHM lx_recorder = new prilatoSHM(gx_recorderId);

                    Assert.Equal(lx_box.Watch, Ask(lx_recorder, lx_listener, eAgentRequest.AQ_GET_FOLDER, ""));
                    Assert.Equal("mpg", Ask(lx_recorder, lx_listener, eAgentRequest.AQ_SET_TYPES, "mpg"));
                    // AQ_SET_TYPES both echoes its argument and changes the icon's monitoredTypes.
                    Assert.Equal("mpg", lx_icon.monitoredTypes);
                    // Status 1 here is the paused state StartTests sees without a run marker;
                    // AQ_RUN then answers 2, the active state.
                    Assert.Equal("1", Ask(lx_recorder, lx_listener, eAgentRequest.AQ_STATUS, ""));
                    Assert.Equal("2", Ask(lx_recorder, lx_listener, eAgentRequest.AQ_RUN, ""));

                    // A reply the recorder has not collected stays in the slot.
                    lx_recorder.setString((int)eAgentRequest.AQ_GET_TYPES, false, "");
                    lx_listener.poll();
                    // The second poll neither consumes nor overwrites the reply the first one
                    // wrote.
                    lx_listener.poll();
                    Assert.Equal("mpg", lx_recorder.getString((int)eAgentRequest.AQ_GET_TYPES, true, "none"));

                    lx_icon.m_stop();
                }
            }
        }

        [Fact]
        public void ClearedSlotReadsBackAsNotValid()
        {
            prilatoSHM lx_slot = new prilatoSHM(new IntPtr(gx_recorderId.ToInt64() + 1));
            bool lb_toPRILATO = false;
            int li_id = 0;
            string ls_arg1 = "";
            string ls_arg2 = "";
            // A slot no one has written yields false.
            Assert.False(lx_slot.receiveMessage(ref lb_toPRILATO, ref li_id, ref ls_arg1, ref ls_arg2));

            MemoryStream lx_stream = new MemoryStream();
            prilatoMessage lx_cleared = new prilatoMessage();
            lx_cleared.FirstArg = "";
            lx_cleared.SecondArg = "";
            prilatoMessage.WriteToStream(lx_cleared, lx_stream);
            lx_stream.Position = 0;
            prilatoMessage lx_read = prilatoMessage.ReadFromStream(lx_stream);
            // Empty arguments make the message read as not valid, while its time stamp still
            // round-trips through the stream.
            Assert.False(lx_read.bIsValid);
            Assert.Equal(lx_cleared.timeStamp, lx_read.timeStamp);
        }
    }
}
