/*
 * Holds one media record that pairs a source file with a target file, with each file's size,
 * create and update times and a processing state, plus a dirty flag that says the record has
 * changed since it was last saved. A record is built from explicit values, from a single
 * folder/file pair, or from the attributes of an XML "media" element. The value constructors and
 * the folder constructor run cf_probeUpdated, which checks the files on disk and may move the
 * state and set dirty. savemediaToXml writes the same attribute names that loadmediaFromXml reads,
 * so a record survives a save and reload. saveMediainfoToFile wraps one element in a "mediaList"
 * document, keeps a single backup file and clears dirty once the write succeeds.
 */
using System;
using System.IO;
using System.Xml;
using System.Windows.Forms;

namespace TrayCopyAgent
{
    public class tbl_media
    {
        /// <summary>
        /// The states are kept as plain ints and written as integers in the "state" attribute. The
        /// low values are single bits, and AS_FINISHEDREMOVED combines 0x0008 and 0x0010 into
        /// 0x0018, so it is saved as "24". AS_MARKFORREMOVAL, AS_PROCESSERROR and AS_DELETED are
        /// ordinary codes, not flags.
        /// </summary>
        public enum mediaState : int
        {
            AS_NEW = 0,
            AS_PENDING = 0x0001,
            AS_RESUBMIT = 0x0002,
            AS_PROCESSING = 0x0004,
            AS_FINISHED = 0x0008,
            AS_FINISHEDREMOVED = AS_FINISHED | 0x0010,
            AS_MARKFORREMOVAL = 666,
            AS_PROCESSERROR = 99,
            AS_DELETED = -1
        }

        #region class private fields

        /// <summary>
        /// The probe and the second constructor set this to true. saveMediainfoToFile clears it
        /// after a successful write, and the public dirty setter can also change it.
        /// </summary>
        private bool ib_dirty = false;
        /// <summary>
        /// Only the folder/file constructor sets this, and it decides whether the given folder and
        /// name fill the source pair or the target pair.
        /// </summary>
        private bool ib_mediaIsSource = true;
        private string is_srcFolder = "";
        private string is_tgtFolder = "";
        /// <summary>
        /// Only loadmediaFromXml fills these two fields. The srcFolder and tgtFolder setters leave
        /// them alone, so they keep the folders as they were loaded and callers can compare them
        /// with later values.
        /// </summary>
        private string is_dbf_srcfolder = "";  // SRC-Folder saved in database
        private string is_dbf_tgtFolder = "";  // TGT-Folder, saved in database
        private string is_srcFilename = "";
        private string is_tgtFilename = "";
        /// <summary>
        /// Dates start at 1970-01-01 until a probe or a load gives a real value. On save, a side
        /// with an empty filename writes "0" for its dates, whatever value they hold.
        /// </summary>
        private DateTime ix_srcCreateDate = new DateTime(1970, 1, 1);
        private DateTime ix_srcUpdateDate = new DateTime(1970, 1, 1);
        private long il_srcSize = 0;
        private DateTime ix_tgtCreateDate = new DateTime(1970, 1, 1);
        private DateTime ix_tgtUpdateDate = new DateTime(1970, 1, 1);
        private long il_tgtSize = 0;

        private mediaState ie_state = mediaState.AS_NEW;

        #endregion


        #region object property accessor fields

        public string srcFolder
        {
            get { return is_srcFolder; }
            set { is_srcFolder = value; }
        }

        public string tgtFolder
        {
            get { return is_tgtFolder; }
            set { is_tgtFolder = value; }
        }

        public string srcSavedFolder
        {
            get { return is_dbf_srcfolder; }
        }

        public string tgtSavedFolder
        {
            get { return is_dbf_tgtFolder; }
        }

        public string srcFilename
        {
            get { return is_srcFilename; }
            set { is_srcFilename = value; }
        }

        public string tgtFilename
        {
            get { return is_tgtFilename; }
            set { is_tgtFilename = value; }
        }

        public DateTime srcCreateDate
        {
            get { return ix_srcCreateDate; }
            set { ix_srcCreateDate = value; }
        }

        public DateTime srcUpdateDate
        {
            get { return ix_srcUpdateDate; }
            set { ix_srcUpdateDate = value; }
        }

        public long srcSize
        {
            get { return il_srcSize; }
            set { il_srcSize = value; }
        }

        public DateTime tgtCreateDate
        {
            get { return ix_tgtCreateDate; }
            set { ix_tgtCreateDate = value; }
        }

        public DateTime tgtUpdateDate
        {
            get { return ix_tgtUpdateDate; }
            set { ix_tgtUpdateDate = value; }
        }

        public long tgtSize
        {
            get { return il_tgtSize; }
            set { il_tgtSize = value; }
        }


        /// <summary>
        /// Setting the state here does not mark the record dirty; a caller that needs the change
        /// persisted must also set dirty.
        /// </summary>
        public mediaState state
        {
            get { return ie_state; }
            set { ie_state = value; }
        }

        public bool dirty
        {
            get { return ib_dirty; }
            set { ib_dirty = value; }
        }
        #endregion  // object property accessor methods

        #region object initiation and meta data import and export functions
        /// <summary>
        /// Takes all stored values, for example from an earlier scan, and then probes with bIsNew
        /// false. The probe compares those values with the files on disk instead of overwriting
        /// them, so a NEW record can advance to PENDING or be marked as vanished.
        /// </summary>
        public tbl_media(
              string as_srcFolder
            , string as_srcFilename
            , string as_tgtFolder
            , string as_tgtFilename
            , DateTime ax_srcCreateDate
            , DateTime ax_srcUpdateDate
            , long al_srcSize
            , DateTime ax_tgtCreateDate
            , DateTime ax_tgtUpdateDate
            , long al_tgtSize
            , mediaState ae_state
        )
        {
            is_srcFolder    = as_srcFolder;
            is_srcFilename  = as_srcFilename;
            is_tgtFolder    = as_tgtFolder;
            is_tgtFilename  = as_tgtFilename;
            ix_srcCreateDate= ax_srcCreateDate;
            ix_srcUpdateDate= ax_srcUpdateDate;
            il_srcSize      = al_srcSize;
            ix_tgtCreateDate= ax_tgtCreateDate;
            ix_tgtUpdateDate= ax_tgtUpdateDate;
            il_tgtSize      = al_tgtSize;
            ie_state        = ae_state;
            // cf_probeUpdated writes ib_dirty itself and returns it, so this assignment keeps
            // whatever flag the probe has left.
            ib_dirty        = cf_probeUpdated(false);
        }

        /// <summary>
        /// Used when the target file does not exist yet. The target dates and size are reset to
        /// their defaults, no probe runs, and the record starts dirty so that it gets saved.
        /// </summary>
        public tbl_media(
              string as_srcFolder
            , string as_srcFilename
            , string as_tgtFolder
            , string as_tgtFilename
            , DateTime ax_srcCreateDate
            , DateTime ax_srcUpdateDate
            , long al_srcSize
            , mediaState ae_tgtState
        )
        {
            is_srcFolder     = as_srcFolder;
            is_srcFilename   = as_srcFilename;
            is_tgtFolder     = as_tgtFolder;
            is_tgtFilename   = as_tgtFilename;
            ix_srcCreateDate = ax_srcCreateDate;
            ix_srcUpdateDate = ax_srcUpdateDate;
            il_srcSize       = al_srcSize;
            ix_tgtCreateDate = new DateTime(1970, 1, 1);
            ix_tgtUpdateDate = new DateTime(1970, 1, 1);
            il_tgtSize       = 0;
            ie_state         = ae_tgtState;
            ib_dirty         = true;     // target-file doesn't exist
        }

        /// <summary>
        /// Fills only one side, chosen by ab_mediaIsSource, and probes with bIsNew true. If the
        /// file exists, its size, creation time and last write time are captured and the state is
        /// set to AS_NEW. If it is missing, the default AS_NEW state becomes AS_MARKFORREMOVAL.
        /// </summary>
        public tbl_media(
              bool ab_mediaIsSource
            , string as_folder
            , string as_filename
           )
        {
            ib_mediaIsSource = ab_mediaIsSource;
            if(ib_mediaIsSource)
            { // is source drive file
                is_srcFolder = as_folder;         // SRC-folder
                is_srcFilename = as_filename;     // SRC-media-file
            }
            else
            {
                is_tgtFolder = as_folder;         // TGT-folder
                is_tgtFilename = as_filename;     // TGT-media-file
            }
            ib_dirty = cf_probeUpdated(true);
        }

        /// <summary>
        /// No probe runs here, so a record loaded from XML starts clean and keeps the state it was
        /// saved with.
        /// </summary>
        public tbl_media(XmlNode aNode) {
            loadmediaFromXml(aNode);
        }

        /// <summary>
        /// Every attribute is optional, and a missing one leaves the field at its default. A value
        /// that fails to parse falls back: the state becomes AS_NEW, sizes become 0 and dates
        /// become the current local time. Dates are Windows file times in UTC, so the "0" written
        /// for an empty filename loads as 1601-01-01 UTC.
        /// </summary>
        private void loadmediaFromXml(XmlNode aNode)
        {
            XmlAttributeCollection list = aNode.Attributes;

            XmlAttribute attrib = list["src"];
            if (attrib != null)
            {
                is_srcFilename = attrib.Value;
            }

            attrib = list["srcFolder"];
            if (attrib != null)
            {
                is_dbf_srcfolder = attrib.Value;
                // Both the saved copy and the working folder get the loaded value; later edits
                // through srcFolder change only the working one.
                is_srcFolder = is_dbf_srcfolder;
            }

            attrib = list["state"];
            if (attrib != null)
            {
                try {
                    // The cast does not check the number against the enum, so an integer such as 5
                    // is kept as an unnamed state value instead of falling back to AS_NEW.
                    ie_state = (mediaState) Convert.ToInt32(attrib.Value);
                }
                catch
                {
                    ie_state = mediaState.AS_NEW;
                }
            }

            attrib = list["fileSize"];
            if (attrib != null)
            {
                try
                {
                    il_srcSize = Convert.ToInt64(attrib.Value);
                }
                catch
                {
                    il_srcSize = 0;
                }
            }

            attrib = list["createDate"];
            if (attrib != null)
            {
                try
                {
                    ix_srcCreateDate = DateTime.FromFileTimeUtc(Convert.ToInt64(attrib.Value));
                }
                catch
                {
                    ix_srcCreateDate = System.DateTime.Now;
                }
            }

            attrib = list["updateDate"];
            if (attrib != null)
            {
                try
                {
                    ix_srcUpdateDate = DateTime.FromFileTimeUtc(Convert.ToInt64(attrib.Value));
                }
                catch
                {
                    ix_srcUpdateDate = System.DateTime.Now;
                }
            }

            attrib = list["tgt"];
            if (attrib != null)
            {
                is_tgtFilename = attrib.Value;
            }

            attrib = list["tgtFolder"];
            if (attrib != null)
            {
                is_dbf_tgtFolder = attrib.Value;
                is_tgtFolder = is_dbf_tgtFolder;
            }

            attrib = list["tgtFileSize"];
            if (attrib != null)
            {
                try
                {
                    il_tgtSize = Convert.ToInt64(attrib.Value);
                }
                catch
                {
                    il_tgtSize = 0;
                }
            }

            attrib = list["tgtCreateDate"];
            if (attrib != null)
            {
                try
                {
                    ix_tgtCreateDate = DateTime.FromFileTimeUtc(Convert.ToInt64(attrib.Value));
                }
                catch
                {
                    ix_tgtCreateDate = System.DateTime.Now;
                }
            }

            attrib = list["tgtUpdateDate"];
            if (attrib != null)
            {
                try
                {
                    ix_tgtUpdateDate = DateTime.FromFileTimeUtc(Convert.ToInt64(attrib.Value));
                }
                catch
                {
                    ix_tgtUpdateDate = System.DateTime.Now;
                }
            }

            foreach (XmlNode cnode in aNode.ChildNodes)
            {
                switch (cnode.Name)
                {
                    case "mediaId":
                        if(cnode.FirstChild != null)
                        {
                            try
                            {
                                Convert.ToInt32(cnode.FirstChild.Value);
                            }
                            catch
                            { }
                        }
                        break;
                }
            }
        }
        /// <summary>
        /// Writes this single record as the whole list file. Exactly one backup is kept: an
        /// existing ".old" is deleted, then the current file is renamed to it before the new file
        /// is written. If the save then fails, the ".old" copy is put back and the record stays dirty.
        /// </summary>
        public void saveMediainfoToFile(string aFile)
        {
            // This stays true only when the previous file was moved to ".old", which tells the
            // catch block there is a backup to restore.
            bool lb_renamed = false;
            if(File.Exists(aFile))
            {
                if(File.Exists(aFile + ".old")) File.Delete(aFile + ".old");
                File.Move(aFile, aFile + ".old");
                lb_renamed = true;
            }
            else
            {

            }
            XmlDocument tMediaDoc = new XmlDocument();
            XmlNode tMediaNode;

            tMediaNode = tMediaDoc.CreateXmlDeclaration("1.0", "UTF-8", null);
            tMediaDoc.AppendChild(tMediaNode);

            tMediaNode = tMediaDoc.CreateElement("mediaList");
            tMediaDoc.AppendChild(tMediaNode);

            // The single media element goes under the mediaList root, so the file holds exactly
            // one record.
            savemediaToXml(tMediaDoc, tMediaNode);

            try
            {
                // Only the Save call is guarded. An exception from the earlier delete or move of
                // the backup reaches the caller before any XML is written.
                tMediaDoc.Save(aFile);
                ib_dirty = false;
            }
            catch
            {
                if (lb_renamed)
                {
                    File.Delete(aFile);
                    File.Move(aFile + ".old", aFile);
                }
                // The failure is reported in a message box and not rethrown, so callers cannot
                // tell it apart from success except by the dirty flag, which stays true.
                MessageBox.Show("Unable to save mediaRecords in " + aFile + ".", "Save mediaRecord Failed", MessageBoxButtons.OK, MessageBoxIcon.Exclamation, MessageBoxDefaultButton.Button1);

            }


        }

        /// <summary>
        /// Appends one "media" element to aNode. The folders written are the current working
        /// folders, not the saved ones, so a folder changed through the setters replaces the loaded
        /// value in the output.
        /// </summary>
        public void savemediaToXml(XmlDocument aXmlDoc, XmlNode aNode)
        {
            XmlNode cNode;
            XmlAttribute aAtt;

            cNode = aXmlDoc.CreateElement("media");

            aAtt = aXmlDoc.CreateAttribute("src");
            aAtt.Value = is_srcFilename;
            cNode.Attributes.Append(aAtt);


            aAtt = aXmlDoc.CreateAttribute("srcFolder");
            aAtt.Value = is_srcFolder;
            cNode.Attributes.Append(aAtt);

            aAtt = aXmlDoc.CreateAttribute("state");
            // Written as the underlying integer, for example AS_DELETED as "-1", which matches the
            // Convert.ToInt32 parse on load.
            aAtt.Value = ((int) ie_state).ToString();
            cNode.Attributes.Append(aAtt);

            aAtt = aXmlDoc.CreateAttribute("fileSize");
            aAtt.Value = il_srcSize.ToString();
            cNode.Attributes.Append(aAtt);

            aAtt = aXmlDoc.CreateAttribute("createDate");
            // Dates are stored as UTC file-time ticks. When there is no source filename, "0" is
            // written instead, so the default date is never serialized for an empty side.
            aAtt.Value = (is_srcFilename == "" ? "0" : ix_srcCreateDate.ToFileTimeUtc().ToString());
            cNode.Attributes.Append(aAtt);

            aAtt = aXmlDoc.CreateAttribute("updateDate");
            aAtt.Value = (is_srcFilename == "" ? "0" : ix_srcUpdateDate.ToFileTimeUtc().ToString());
            cNode.Attributes.Append(aAtt);

            aAtt = aXmlDoc.CreateAttribute("tgt");
            aAtt.Value = is_tgtFilename;
            cNode.Attributes.Append(aAtt);

            aAtt = aXmlDoc.CreateAttribute("tgtFolder");
            aAtt.Value = is_tgtFolder;
            cNode.Attributes.Append(aAtt);

            aAtt = aXmlDoc.CreateAttribute("tgtFileSize");
            aAtt.Value = il_tgtSize.ToString();
            cNode.Attributes.Append(aAtt);

            aAtt = aXmlDoc.CreateAttribute("tgtCreateDate");
            // The target dates follow the same rule, keyed on the target filename rather than the
            // source filename.
            aAtt.Value = (is_tgtFilename == "" ? "0" : ix_tgtCreateDate.ToFileTimeUtc().ToString());
            cNode.Attributes.Append(aAtt);

            aAtt = aXmlDoc.CreateAttribute("tgtUpdateDate");
            aAtt.Value = (is_tgtFilename == "" ? "0" : ix_tgtUpdateDate.ToFileTimeUtc().ToString());
            cNode.Attributes.Append(aAtt);

            aNode.AppendChild(cNode);
        }

        #endregion  // Object initiation

        #region Object private functions
        /// <summary>
        /// The source side is checked first and the target side second, so a state set by the
        /// target branch overrides one set by the source branch. A side is skipped entirely when
        /// its folder or filename is empty. With bIsNew true, metadata is captured from disk; with
        /// it false, the stored values are compared with disk and the state advances.
        /// </summary>
        private bool cf_probeUpdated(bool bIsNew = false)
        {
            string ss_src_file = "", ss_tgt_file = "";
            // Both the folder and the name must be non-empty before a path is built. For example,
            // a folder of "D:\in" with an empty name leaves ss_src_file empty, and the whole
            // source block is skipped.
            if (is_srcFolder != "" && is_srcFilename != "") ss_src_file = Path.Combine(is_srcFolder, is_srcFilename);
            if (is_tgtFolder != "" && is_tgtFilename != "") ss_tgt_file = Path.Combine(is_tgtFolder, is_tgtFilename);
            if (ss_src_file != "")
            {
                if (File.Exists(ss_src_file) == true)
                {
                    FileInfo lo_fileinfo = new FileInfo(ss_src_file);
                    if (bIsNew == true)
                    {
                        //it's a new entry
                        ie_state = mediaState.AS_NEW;
                        il_srcSize = lo_fileinfo.Length;
                        ix_srcCreateDate = lo_fileinfo.CreationTime;
                        ix_srcUpdateDate = lo_fileinfo.LastWriteTime;
                        ib_dirty = true;
                    }
                    else
                    {
                        if (ie_state == mediaState.AS_NEW)
                        {
                            // A NEW source is promoted to PENDING only when both its size and its
                            // last write time match what was stored. For example, a stored size of
                            // 1000 with 1000 on disk and an equal time gives PENDING. If the disk
                            // shows 1200, the record stays NEW and the stored values are not
                            // refreshed here.
                            if (il_srcSize == lo_fileinfo.Length && ix_srcUpdateDate == lo_fileinfo.LastWriteTime)
                            {
                                // if updateDate and fileSize as before
                                ie_state = mediaState.AS_PENDING;
                                ib_dirty = true;
                            }
                        }
                        else
                        {
                            // States other than NEW are only logged for the source file; neither
                            // the state nor dirty changes.
                            switch (ie_state)
                            {
                                case mediaState.AS_PENDING:
                                    Console.WriteLine("cf_probeUpdated:: {0} PENDING", is_srcFilename);
                                    break;
                                case mediaState.AS_PROCESSING:
                                    Console.WriteLine("cf_probeUpdated:: {0} PROCESSING", is_srcFilename);
                                    break;
                                case mediaState.AS_RESUBMIT:
                                    Console.WriteLine("cf_probeUpdated:: {0} RE-SUBMIT", is_srcFilename);
                                    break;
                                case mediaState.AS_DELETED:
                                    Console.WriteLine("cf_probeUpdated:: {0} DELETED", is_srcFilename);
                                    break;
                                case mediaState.AS_FINISHED: // if finished and remains unchanged
                                    Console.WriteLine("cf_probeUpdated:: {0} FINISHED", is_srcFilename);
                                    break;
                                case mediaState.AS_FINISHEDREMOVED:
                                        Console.WriteLine("cf_probeUpdated:: {0} FINISHED - TGT-MEDIA-REMOVED {1}", is_srcFilename, is_tgtFilename);
                                        break;
                                case mediaState.AS_MARKFORREMOVAL:  // marked-for-removal
                                    Console.WriteLine("cf_probeUpdated:: {0} MARKED-FOR-DELETE", is_srcFilename);
                                    break;
                            }
                        }
                    }
                }
                else
                { // source file from drive not existant
                    // The source file is missing on disk.
                    if (ie_state == mediaState.AS_NEW)
                    { // is marked for new but found missing => remove entry
                        // Only the state changes here; ib_dirty keeps its earlier value.
                        ie_state = mediaState.AS_MARKFORREMOVAL;
                    }
                    else
                    {
                        // Records probed from stored values that are already past NEW become
                        // DELETED and are marked for saving.
                        if (bIsNew == false)
                        {
                            ie_state = mediaState.AS_DELETED;
                            ib_dirty = true;
                        }
                        else
                        {
                            // do nothing
                        }
                    }
                }
            }


            if (ss_tgt_file != "")
            {
                if (File.Exists(ss_tgt_file) == true)
                {
                    FileInfo lo_fileinfo = new FileInfo(ss_tgt_file);
                    // A new target entry captures the file's metadata, just as the source branch
                    // does, and resets the state to AS_NEW.
                    if (bIsNew == true)
                    {
                        //it's a new entry
                        ie_state = mediaState.AS_NEW;
                        il_tgtSize = lo_fileinfo.Length;
                        ix_tgtCreateDate = lo_fileinfo.CreationTime;
                        ix_tgtUpdateDate = lo_fileinfo.LastWriteTime;
                        Console.WriteLine("cf_probeUpdated:: {0} TGT add New", is_tgtFilename);
                        ib_dirty = true;
                    }
                    else
                    {
                        if (ie_state == mediaState.AS_NEW)
                        {
                            // Unlike the source branch, this branch refreshes the stored target
                            // values. Size is checked before date, so when both differ only the
                            // size is taken on this probe. The date is picked up on the next
                            // probe, if the size still matches then.
                            if (il_tgtSize != lo_fileinfo.Length)
                            {
                                il_tgtSize = lo_fileinfo.Length;
                                Console.WriteLine("cf_probeUpdated:: {0} TGT updated size", lo_fileinfo.Length);
                                ib_dirty = true;
                            }
                            else if (ix_tgtUpdateDate != lo_fileinfo.LastWriteTime)
                            {
                                ix_tgtUpdateDate = lo_fileinfo.LastWriteTime;
                                Console.WriteLine("cf_probeUpdated:: {0} TGT updated date", lo_fileinfo.LastWriteTime);
                                ib_dirty = true;
                            }
                            else
                            {
                                // media has not been updated
                            }
                        }
                        else
                        {
                            // As on the source side, any state other than NEW is only logged for
                            // the target and left unchanged.
                            switch (ie_state)
                            {
                                case mediaState.AS_PENDING:
                                    Console.WriteLine("cf_probeUpdated:: {0} TGT PENDING", is_tgtFilename);
                                    break;
                                case mediaState.AS_PROCESSING:
                                    Console.WriteLine("cf_probeUpdated:: {0} TGT PROCESSING", is_tgtFilename);
                                    break;
                                case mediaState.AS_RESUBMIT:
                                    Console.WriteLine("cf_probeUpdated:: {0} TGT RE-SUBMIT", is_tgtFilename);
                                    break;
                                case mediaState.AS_DELETED:
                                    Console.WriteLine("cf_probeUpdated:: {0} TGT DELETED", is_tgtFilename);
                                    break;
                                case mediaState.AS_FINISHED: // if finished and remains unchanged
                                    Console.WriteLine("cf_probeUpdated:: {0} TGT FINISHED", is_tgtFilename);
                                    break;
                                case mediaState.AS_FINISHEDREMOVED:
                                        Console.WriteLine("cf_probeUpdated:: {0} TGT FINISHED - MEDIA REMOVED", is_tgtFilename);
                                        break;
                                case mediaState.AS_MARKFORREMOVAL:  // marked-for-removal
                                    Console.WriteLine("cf_probeUpdated:: {0} TGT MARKED-FOR-DELETE", is_tgtFilename);
                                    break;
                            }
                        }
                    }
                }
                else
                { // target file has vanished, file removed ... 
                  // may be not sane as source file may exist but was only copied or moved by purge-routine
                    if (ie_state == mediaState.AS_NEW)
                    { // is marked for new but found missing => remove entry
                        // Here the change is also marked dirty, so the removal mark is saved.
                        ie_state = mediaState.AS_MARKFORREMOVAL;
                        Console.WriteLine("cf_probeUpdated:: {0} TGT Vanished marked for removal", is_tgtFilename);
                        ib_dirty = true;  // file removed from to-media device
                    }
                    else
                    {
                        // A vanished target moves a record that is past NEW to DELETED, even when
                        // the source file still exists.
                        if (bIsNew == false)
                        {
                            ie_state = mediaState.AS_DELETED;
                            Console.WriteLine("cf_probeUpdated:: {0} TGT Vanished marked DELETED", is_tgtFilename);
                            ib_dirty = true;
                        }
                        else {
                            // This is reached only with bIsNew true and a state other than NEW;
                            // the record is left unchanged and the event is only logged.
                            Console.WriteLine("cf_probeUpdated:: {0} TGT OOPS vanished between detection as NEW and scan", is_tgtFilename);
                            // do nothing
                        }
                    }
                }
            }
            // The constructors store this result in ib_dirty after the probe has run, so it carries
            // what the probe has marked.
            return ib_dirty;
        }
        #endregion  // Object private functions

    }
}
