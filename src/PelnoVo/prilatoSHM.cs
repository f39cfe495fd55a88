/*
 * Passes one prilatoMessage at a time through a named 1024-byte memory-mapped region, using offset
 * 0 as a single message slot. The constructor creates or opens the region and writes an invalid
 * message there, so opening an existing region also empties its slot. sendMessage overwrites the
 * slot with a valid message, and receiveMessage decodes it. If that message is valid,
 * receiveMessage returns its fields and writes an invalid message over it, so each message is
 * taken once. The view stream's position is shared state, and every write and read seeks back to 0
 * afterwards so the next call starts at the slot.
 */
using System;
using System.IO;

using System.IO.MemoryMappedFiles;

namespace PelnoVo
{
    class prilatoSHM : IDisposable
    {
        /// <summary>
        /// An encoded message, strings included, has to fit in these 1024 bytes to be written into
        /// the view.
        /// </summary>
        const int MMF_MAX_SIZE = 1024;
        const int MMF_VIEW_SIZE = 1024;

        private MemoryMappedFile m_MemoryMappedFile;
        private MemoryMappedViewStream m_MemoryMappedViewStream;

        private string m_shmName = "";

        public prilatoSHM(IntPtr ax_processId)
        {
            // Both processes must build the same name, e.g. id 4321 gives "prilato-shm-4321".
            m_shmName = @"prilato-shm-" + ax_processId.ToString();

            // CreateOrOpen lets whichever side starts first create the region and the other attach
            // to the same memory.
            m_MemoryMappedFile = MemoryMappedFile.CreateOrOpen(m_shmName, MMF_MAX_SIZE, MemoryMappedFileAccess.ReadWrite);
            m_MemoryMappedViewStream = m_MemoryMappedFile.CreateViewStream(0, MMF_VIEW_SIZE);

            prilatoMessage msg = new prilatoMessage();
            msg.bIsValid = false;
            msg.bToPRILATO = false;
            msg.iRequestID = 0;
            msg.FirstArg = "";
            msg.SecondArg = "";

            //Convert prilatoMessage class object in to bytes/stream   
            //MemoryMappedStream instance is created by calling CreateViewStream on 
            //MemoryMappedFile and can be used to store/write the contents in memory
            prilatoMessage.WriteToStream(msg, m_MemoryMappedViewStream);
            // Rewinds so the first send or receive starts at offset 0.
            m_MemoryMappedViewStream.Seek(0, System.IO.SeekOrigin.Begin);

        }

        /// <summary>
        /// Releases the view and mapping of a slot that was not disposed.
        /// </summary>
        ~prilatoSHM()
        {
            m_MemoryMappedViewStream.Close();
            m_MemoryMappedFile.Dispose();
        }

        public void Dispose()
        {
            m_MemoryMappedViewStream.Close();
            m_MemoryMappedFile.Dispose();
            // Dispose has already released both objects, so the finalizer is suppressed to avoid
            // releasing them again.
            GC.SuppressFinalize(this);
        }

        private void clearMessage()
        {
            prilatoMessage msg = new prilatoMessage();
            msg.bIsValid = false;
            msg.bToPRILATO = false;
            msg.iRequestID = 0;
            msg.FirstArg = "";
            msg.SecondArg = "";

            // Seeks first so the invalid marker lands at offset 0, on top of the message just
            // read.
            m_MemoryMappedViewStream.Seek(0, System.IO.SeekOrigin.Begin);
            prilatoMessage.WriteToStream(msg, m_MemoryMappedViewStream);
            m_MemoryMappedViewStream.Seek(0, System.IO.SeekOrigin.Begin);
        }

        public bool sendMessage(bool bToDVR, Int32 iMessageId, string arg1, string arg2)
        {
            // No seek happens before the write: it relies on the previous operation having left
            // the position at 0. The result is true whenever the write completes.
            prilatoMessage msg = new prilatoMessage();
            msg.bIsValid = true;
            msg.bToPRILATO = bToDVR;
            msg.iRequestID = iMessageId;
            msg.FirstArg = arg1;
            msg.SecondArg = arg2;

            //Convert prilatoMessage class object in to bytes/stream   
            //MemoryMappedStream instance is created by calling CreateViewStream on 
            //MemoryMappedFile and can be used to store/write the contents in memory
            prilatoMessage.WriteToStream(msg, m_MemoryMappedViewStream);
            m_MemoryMappedViewStream.Seek(0, System.IO.SeekOrigin.Begin);

            return true;
        }

        public bool receiveMessage(ref bool bToDVR, ref Int32 iMessageId, ref string arg1, ref string arg2)
        {
            if (m_MemoryMappedViewStream.CanRead)
            {
                if (m_MemoryMappedViewStream.Length > 0)
                {
                    prilatoMessage msg;

                    byte[] buffer = new byte[MMF_VIEW_SIZE];
                        
                    // Copies the whole view into a local buffer and decodes from that copy; bytes
                    // left after the message, for example from an earlier longer one, are ignored.
                    m_MemoryMappedViewStream.Read(buffer, 0, MMF_VIEW_SIZE);
                    m_MemoryMappedViewStream.Seek(0, System.IO.SeekOrigin.Begin);

                    MemoryStream prilatoMsgStream = new MemoryStream(buffer);
                    msg = prilatoMessage.ReadFromStream(prilatoMsgStream);

                    if (msg.bIsValid)
                    {
                        bToDVR = msg.bToPRILATO;
                        iMessageId = msg.iRequestID;
                        arg1 = msg.FirstArg;    
                        arg2 = msg.SecondArg;
                        // Clearing here is what consumes the message; a later receive sees an
                        // invalid slot and returns false.
                        clearMessage();
                        return true;
                    }
                    else
                    {
                        // On every false return the ref arguments keep the values the caller
                        // passed in.
                        return false;
                    }
                }
                else
                    return false;
            }
            else
                return false;
        }

        public string getString(Int32 messageId, bool bToPRILATO, string sDefault)
        {
            bool bRValidToPRILATO = false;
            Int32 iRMessageId = 0;
            string rArg1 = "";
            string rArg2 = "";
            if (receiveMessage(ref bRValidToPRILATO, ref iRMessageId, ref rArg1, ref rArg2))
            {
                // A received message is cleared even when it doesn't match: if id 5 is wanted and
                // the slot holds id 7, message 7 is dropped and sDefault returned.
                if (iRMessageId == messageId && bRValidToPRILATO == bToPRILATO)
                    return rArg1;
                else
                    return sDefault;
            }
            else
                return sDefault;
        }

        public bool setString(Int32 messageId, bool bToPRILATO, string sString)
        {
            // An empty second argument is sent because the writer can't store null.
            return sendMessage(bToPRILATO, messageId, sString, "");
        }

        public bool setStrings(Int32 messageId, bool bToPRILATO, string sString1, string sString2)
        {
            return sendMessage(bToPRILATO, messageId, sString1, sString2);
        }

    }
}
