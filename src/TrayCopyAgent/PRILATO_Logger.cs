/*
 * Formats log lines as comma-separated text and echoes them to the console. Once a file is open,
 * it also appends them to that file as ASCII. Lines whose class is not exactly "ERR" are dropped
 * unless LOGALL has been switched on through setLogOpt. The file is opened by the constructor when
 * given a name, or later by open, and released by close. A second log overload joins string
 * fragments into one CSV-escaped message before calling the first.
 */
using System;
using System.Text;
using System.IO;

namespace TrayCopyAgent
{
    public class PRILATO_Logger
    {
        
        private const Int64 C_FT_OFFSET = 116444736000000000;
        private const Int64 C_FT_SCALER = 10000000;

        bool m_bLogOpen = false;
        bool m_bLogAll  = false;
        /// <summary>
        /// Compared exactly and case-sensitively, so a class of "err" is filtered out when LOGALL
        /// is off.
        /// </summary>
        string m_logClassManditory = "ERR";

        string m_sLogFile = "";
        FileStream m_fileStream = null;

        public PRILATO_Logger(string logFilename = "")
        {
            m_bLogOpen = false;
            m_sLogFile = logFilename;
            if (m_sLogFile != "")
                _openLog();
        }

        public bool setLogOpt(string aOption, object aData)
        {
            // Option names ignore case. LOGFILE only stores a new name and doesn't open or reopen
            // a file, and data of the wrong type throws an InvalidCastException.
            switch (aOption.ToUpper())
            {
                case "LOGFILE":
                    m_sLogFile = (string)aData;
                    return true;
                case "LOGALL":
                    m_bLogAll = (bool)aData;
                    return true;
            }

            return false;
        }

        public bool isOpen
        {
            get { return m_bLogOpen; }
        }

        public string logfile
        {
            get { return m_sLogFile; }
        }

        public bool log(string as_logClass, string as_logCategory, string as_logMessage)
        {
            // The filter runs before the console echo, so a filtered line is not written anywhere.
            // An empty class also fails it unless LOGALL is on.
            if (!m_bLogAll && (as_logClass != m_logClassManditory)) return false;


            string datestr = "";
            datestr = DateTime.Now.ToString("yyyy-MM-dd_HH-mm-ss") + ",";

            string buffer = "";
            // The timestamp goes with the class, so an empty class drops both: category "NET" and
            // message "down" give "NET,down". Class "ERR" with no category gives the timestamp,
            // then "ERR," and the message.
            if (as_logClass == "")
            {
                if (as_logCategory == "")
                    buffer = as_logMessage + Environment.NewLine;
                else
                    buffer = as_logCategory + "," + as_logMessage + Environment.NewLine;
            }
            else if (as_logCategory == "")
                buffer = datestr + as_logClass + "," + as_logMessage + Environment.NewLine;
            else
                buffer = datestr + as_logClass + "," + as_logCategory + "," + as_logMessage + Environment.NewLine;

            Console.WriteLine("LOG: " + buffer);

            // Returns false both for a filtered line and for one that only reached the console.
            if (!m_bLogOpen) return false;    // only log if we are told to


            // Characters outside ASCII are written as '?'.
            byte[] encodedText = Encoding.ASCII.GetBytes(buffer);
            m_fileStream.Write(encodedText, 0, encodedText.Length);

            return true;
        }


        public static string EscapeCsvField(string field)
        {
            // Empty fields become a quoted empty pair. A field with a comma, quote or newline is
            // wrapped in quotes with inner quotes doubled, so a"b becomes "a""b".
            if (field == "")
                return "\"\"";

            if (field.Contains(",") || field.Contains("\"") || field.Contains("\n"))
            {
                field = "\"" + field.Replace("\"", "\"\"") + "\"";
            }
            return field;
        }

        public bool log(string as_logClass, string as_logCategory, string[] as_fieldFragments)
        {
            string logMessage = "";
            for (int idx = 0, idxs = as_fieldFragments.Length; idx < idxs; idx++)
            {
                // Null fragments are skipped and leave no column, unlike empty ones: {"a", null,
                // ""} gives a,"".
                if (as_fieldFragments[idx] != null)
                {
                    if (logMessage != "")
                        logMessage += "," + EscapeCsvField(as_fieldFragments[idx]);
                    else
                        logMessage = EscapeCsvField(as_fieldFragments[idx]);
                }
            }

            return log(as_logClass, as_logCategory, logMessage);
        }

        private bool _openLog(string asLogFilename = "")
        {

            // An empty argument reuses the stored name; otherwise the given name is opened and
            // stored only on success. If both are empty, the else branch fails to open and returns
            // false.
            if (asLogFilename == "" && m_sLogFile != "")
            {
                try
                {
                    // FileMode.Create truncates an existing file, and a buffer size of 1 leaves
                    // the stream unbuffered, so each line is written straight through.
                    m_fileStream = new System.IO.FileStream(m_sLogFile, System.IO.FileMode.Create, System.IO.FileAccess.ReadWrite, System.IO.FileShare.Read, 1);
                }
                catch (System.Exception err)
                {
                    Console.WriteLine("BBDAlog: Open FAILED " + m_sLogFile + " ERR = " + err.Message);
                    return false;
                }
            }
            else
            {
                try
                {
                    m_fileStream = new System.IO.FileStream(asLogFilename, System.IO.FileMode.Create, System.IO.FileAccess.ReadWrite, System.IO.FileShare.Read, 1);
                    m_sLogFile = asLogFilename;
                }
                catch (System.Exception err)
                {
                    Console.WriteLine("BBDAlog: Open FAILED " + m_sLogFile + " ERR = " + err.Message);
                    return false;
                }
            }

            
            // Reached only after a successful open; on failure m_bLogOpen keeps its old value.
            m_bLogOpen = true;
            Console.WriteLine("BBDAlog: Opened " + m_sLogFile);
            return true;
        }

        public bool open(string asLogFilename)
        {
            // An empty name closes any open log and reports false. A non-empty name while a log is
            // open is refused, so the current file has to be closed first.
            if (asLogFilename == "")
            {
                _closeLog();
                return false;
            }

            if (m_bLogOpen) return false;
            
            return _openLog( asLogFilename);
        }


        private bool _closeLog()
        {
            // Reports true whether or not a log was open.
            if (m_bLogOpen)
            {
                if(m_fileStream != null )
                    m_fileStream.Close();
                m_fileStream = null;
                m_bLogOpen = false;
                Console.WriteLine("BBDAlog: Closed " + m_sLogFile);
                return true;
            }
            else
            {
                return true;
            }
        }

        public bool close()
        {
            return _closeLog();
        }
    }
}
