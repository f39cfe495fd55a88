/*
 * Holds one request with a direction flag, an id and two string arguments, and gives it a fixed
 * binary layout: two booleans, the id widened to 64 bits, two length-prefixed strings, then the
 * timestamp's ticks. Reading is purely positional, so the write and read methods must keep the
 * same field order. The Stream overloads only wrap the stream in a BinaryWriter or BinaryReader
 * and call the other overload.
 */
using System;
using System.IO;

namespace PelnoVo
{
    [Serializable]
    public class prilatoMessage
    {
        public bool bIsValid;
        public bool bToPRILATO;
        public Int32 iRequestID;
        public string FirstArg;
        public string SecondArg;
        public DateTime timeStamp;

        public prilatoMessage()
        {
            // A default message is marked invalid; prilatoSHM writes one of these to mark its slot
            // as empty.
            bIsValid = false;
            timeStamp = DateTime.Now;
        }

        public prilatoMessage(bool aToPRILATO, Int32 aRequestID, string aArg1, string aArg2)
        {
            bIsValid = true;
            bToPRILATO = aToPRILATO;
            iRequestID = aRequestID;
            FirstArg = aArg1;
            SecondArg = aArg2;
            timeStamp = DateTime.Now;
        }

        public static void WriteToStream(prilatoMessage toWrite, Stream where)
        {
            BinaryWriter writer = new BinaryWriter(where);
            WriteToStream(toWrite, writer);
        }

        public static void WriteToStream(prilatoMessage toWrite, BinaryWriter writer)
        {
            writer.Write(toWrite.bIsValid);
            writer.Write(toWrite.bToPRILATO);
            writer.Write((long)toWrite.iRequestID);
            // Neither argument may be null, since BinaryWriter.Write(string) throws on null.
            writer.Write(toWrite.FirstArg);
            writer.Write(toWrite.SecondArg);
            writer.Write(toWrite.timeStamp.Ticks);
        }

        public static prilatoMessage ReadFromStream(Stream from)
        {
            BinaryReader reader = new BinaryReader(from);
            return ReadFromStream(reader);
        }


        public static prilatoMessage ReadFromStream(BinaryReader reader)
        {
            bool bIsValid = reader.ReadBoolean();
            bool bToPRILATO = reader.ReadBoolean();
            Int32 iRequestID = (Int32)reader.ReadInt64();
            string arg1 = reader.ReadString();
            string arg2 = reader.ReadString();
            DateTime timeStamp = new DateTime(reader.ReadInt64());

            prilatoMessage msg = new prilatoMessage(bToPRILATO, iRequestID, arg1, arg2);
            // The constructor sets bIsValid to true and stamps the current time, so both are
            // replaced here by the values read from the stream.
            msg.bIsValid = bIsValid;
            msg.timeStamp = timeStamp;
            return msg;
        }
    }
}
