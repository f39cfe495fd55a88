using System;
using System.Windows.Forms;
using PelnoVo;

namespace TrayCopyAgent
{
    /// <summary>
    /// Request ids of the recorder beside MnetQueueCommand.MNQ_QUIT, which asks the agent to quit.
    /// </summary>
    public enum eAgentRequest
    {
        AQ_GET_FOLDER = 0x10,
        AQ_SET_FOLDER = 0x11,
        AQ_GET_TYPES = 0x12,
        AQ_SET_TYPES = 0x13,
        AQ_GET_METHOD = 0x14,
        AQ_SET_METHOD = 0x15,
        AQ_RUN = 0x16,
        AQ_PAUSE = 0x17,
        AQ_STOP = 0x18,
        AQ_STATUS = 0x19,
        AQ_MESSAGE = 0x1a
    }

    /// <summary>
    /// Joins the recorder's requests in the shared-memory slot to ProcessIcon. The slot is polled
    /// on the UI thread; each request (bToPRILATO false) is answered in the slot under the same id
    /// with bToPRILATO true.
    /// </summary>
    class RemoteListener : IDisposable
    {
        private ProcessIcon m_icon;
        private prilatoSHM m_shm;
        private Timer ix_pollTimer;

        public RemoteListener(ProcessIcon aIcon, IntPtr hWndRemote)
        {
            m_icon = aIcon;
            m_shm = new prilatoSHM(hWndRemote);

            ix_pollTimer = new Timer();
            ix_pollTimer.Interval = 100;
            ix_pollTimer.Tick += new EventHandler(ix_pollTimer_Tick);
            ix_pollTimer.Enabled = true;
        }

        /// <summary>
        /// Ends the polling and releases the slot.
        /// </summary>
        public void Dispose()
        {
            ix_pollTimer.Dispose();
            m_shm.Dispose();
        }

        private void ix_pollTimer_Tick(object sender, EventArgs e)
        {
            poll();
        }

        /// <summary>
        /// Handles the message in the slot, if any. A reply that the recorder has not collected
        /// yet is written back unchanged.
        /// </summary>
        internal void poll()
        {
            bool bToPRILATO = false;
            Int32 iRequestID = 0;
            string sArg1 = "";
            string sArg2 = "";

            if (!m_shm.receiveMessage(ref bToPRILATO, ref iRequestID, ref sArg1, ref sArg2))
                return;

            if (bToPRILATO)
                m_shm.setStrings(iRequestID, true, sArg1, sArg2);
            else
                m_shm.setString(iRequestID, true, dispatch(iRequestID, sArg1, sArg2));
        }

        /// <summary>
        /// Runs one request on ProcessIcon and returns the value read or now set; run, pause and
        /// stop return the status code that follows.
        /// </summary>
        private string dispatch(Int32 iRequestID, string sArg1, string sArg2)
        {
            if (iRequestID == (Int32)MnetQueueCommand.MNQ_QUIT)
            {
                m_icon.requestQuit();
                return "QUIT";
            }

            switch ((eAgentRequest)iRequestID)
            {
                case eAgentRequest.AQ_SET_FOLDER:
                    m_icon.monitoredFolder = sArg1;
                    return m_icon.monitoredFolder;
                case eAgentRequest.AQ_GET_FOLDER:
                    return m_icon.monitoredFolder;
                case eAgentRequest.AQ_SET_TYPES:
                    m_icon.monitoredTypes = sArg1;
                    return m_icon.monitoredTypes;
                case eAgentRequest.AQ_GET_TYPES:
                    return m_icon.monitoredTypes;
                case eAgentRequest.AQ_SET_METHOD:
                    m_icon.monitoredMethod = sArg1;
                    return m_icon.monitoredMethod;
                case eAgentRequest.AQ_GET_METHOD:
                    return m_icon.monitoredMethod;
                case eAgentRequest.AQ_RUN:
                    m_icon.m_run();
                    break;
                case eAgentRequest.AQ_PAUSE:
                    m_icon.m_pause();
                    break;
                case eAgentRequest.AQ_STOP:
                    m_icon.m_stop();
                    break;
                case eAgentRequest.AQ_MESSAGE:
                    m_icon.showMessage(sArg1, sArg2);
                    return sArg1;
            }
            return m_icon.m_getStatus().ToString();
        }
    }
}
