/*
 * Holds the agent's settings in memory, with built-in defaults, and copies them to and from a
 * registry location through ZENMEREXRegistry. The constructor records the startup and working
 * paths and the default registry location. loadREG reads every setting from the main location,
 * then, if the ".BAK" sibling location is flagged bInUse, loads that copy over the fields and
 * writes it back to the main location. saveREG writes every setting, and saveOption writes a
 * single named one. saveRegBackup makes one snapshot in ".BAK" and won't overwrite it until a
 * restore has cleared the flag, and skin colours are read as strings that f_getColour turns into
 * Color values.
 */
using System;
using System.Drawing;
using System.IO;
using System.Windows.Forms;

namespace TrayCopyAgent
{
    /// <summary>
    /// One instance carries all settings; callers change the public fields or properties and then
    /// persist them with saveOption or saveREG, so the in-memory value and the registry differ
    /// until one of those is called.
    /// </summary>
    public class Options
    {
        /// <summary>
        /// Compile-time product identity; the gs_module_version, gs_module_date and gs_product_name
        /// fields below copy these when the object is built.
        /// </summary>
        public const string productVersion = "1.2.2";
        public const string productDate    = "20 May 2025";
        public const string productCode    = "CopyAgent";
        public const string productName    = "Copy Agent";

        /// <summary>
        /// Default registry root and base path; the constructor copies them into gs_registry_key
        /// and gs_registry_base, which are what every load and save actually uses.
        /// </summary>
        public readonly string CONST_REGISTRY_KEY = "HKCU";
        public readonly string CONST_REGISTRY_BASE = @"Software\PelnoVo\PRILATO";
        public readonly string CONST_FILE_BASE = "";
        /// <summary>
        /// Set once in the constructor and exposed read-only through appBasePath and varBasePath.
        /// </summary>
        private string gs_appBasePath = "";
        private string gs_varBasePath = "";
        /// <summary>
        /// Current registry root and base used by loadREG(), saveREG, saveOption and the backup
        /// methods; loadREG(string, string) replaces both.
        /// </summary>
        private string gs_registry_key;
        private string gs_registry_base;

        /// <summary>
        /// Run stamp in the same units as thisRun; saved under the value name "gl_lastRun" with a
        /// capital R, unlike the field.
        /// </summary>
        private int   gl_lastrun      = 0;
        public int     gl_startX       = 0;
        public int     gl_startY       = 0;
        public int     gl_startHeight  = 0;
        public int     gl_startWidth   = 0;

        /// <summary>
        /// These properties and the public gl_ fields share the same storage, so a change through
        /// either is what saveOption and saveREG write.
        /// </summary>
        public int startX { get { return gl_startX; } set { gl_startX = value; } }
        public int startY { get { return gl_startY; } set { gl_startY = value; } }
        public int startHeight { get { return gl_startHeight; } set { gl_startHeight = value; } }
        public int startWidth { get { return gl_startWidth; } set { gl_startWidth = value; } }
        
        public int lastRun
        {
            get { return gl_lastrun; }
            set { gl_lastrun = value; }
        }
        /// <summary>
        /// Computed fresh on each read from the current clock, not stored; comparing it with
        /// lastRun gives the elapsed time in its own units.
        /// </summary>
        public int thisRun
        {
            get
            {
                // FILETIME counts 100 ns ticks, so dividing by 100000000 gives 10-second steps:
                // one minute later the result is 6 larger.
                long tDate = DateTime.Now.ToFileTimeUtc() / 100000000;     // No concerns on 2038, really
                return (int)tDate;
            }
        }
        /// <summary>
        /// Backed by the public gs_logoImage field declared further down, which loadFromRegistry
        /// and saveToRegistry read and write directly.
        /// </summary>
        public string logoImage { get { return gs_logoImage; } set { gs_logoImage = value; } }
        /// <summary>
        /// Default that holds until loadFromRegistry finds a stored value; it and
        /// gb_scheduleKeepTargetOrphans have no case in saveOption and persist only through
        /// saveREG.
        /// </summary>
        private int gi_scheduleDelayDefault = 10;
        public int  scheduleDelayDefault { get { return gi_scheduleDelayDefault; } set { gi_scheduleDelayDefault = value; } }
        private bool gb_scheduleKeepTargetOrphans = true;
        public bool scheduleKeepTargetOrphans { get { return gb_scheduleKeepTargetOrphans; } set { gb_scheduleKeepTargetOrphans = value; } }

        public string appBasePath { get { return gs_appBasePath; } }
        public string varBasePath { get { return gs_varBasePath; } }

        /// <summary>
        /// Copied from the constants at construction and never written to the registry.
        /// </summary>
        public string gs_module_name    = "TDA";
        public string gs_module_version = Options.productVersion;
        public string gs_module_date    = Options.productDate;
        public string gs_product_name   = Options.productName;
        public string gs_licensed_to    = "PelnoVo Marine";
        /// <summary>
        /// Counters read and written as 64-bit values; saveOption("smart") writes all six of them
        /// in one call.
        /// </summary>
        public long   gl_powerOnHours   = 0;
        public long   gl_powerCycleCount = 0;
        public long   gl_encodeHours     = 0;
        public long   gl_recordHours     = 0;
        public long   gl_serviceInterval = 1;
        public long   gl_lastService     = 0;
        public string gs_logoImage       = "";

        public string gs_monitorFolder = "";
        public string gs_targetFolder = "";
        /// <summary>
        /// Skin colours start from these defaults and can be changed only by loadFromRegistry,
        /// since their properties have no setters; saveToRegistry doesn't write them, so the
        /// registry strings stay as they were.
        /// </summary>
        private System.Drawing.Color gc_skin_srcNew_fg = System.Drawing.SystemColors.WindowText;
        private System.Drawing.Color gc_skin_srcNew_bg = System.Drawing.Color.LightYellow;
        private System.Drawing.Color gc_skin_srcFinished_fg = System.Drawing.SystemColors.WindowText;
        private System.Drawing.Color gc_skin_srcFinished_bg = System.Drawing.Color.LightGreen;
        private System.Drawing.Color gc_skin_tgtNew_fg = System.Drawing.SystemColors.WindowText;
        private System.Drawing.Color gc_skin_tgtNew_bg = System.Drawing.SystemColors.Window;
        private System.Drawing.Color gc_skin_tgtQueued_fg = System.Drawing.SystemColors.WindowText;
        private System.Drawing.Color gc_skin_tgtQueued_bg = System.Drawing.Color.Yellow;
        private System.Drawing.Color gc_skin_tgtError_fg = System.Drawing.Color.White;
        private System.Drawing.Color gc_skin_tgtError_bg = System.Drawing.Color.Red;
        private System.Drawing.Color gc_skin_tgtFinished_fg = System.Drawing.SystemColors.WindowText;
        private System.Drawing.Color gc_skin_tgtFinished_bg = System.Drawing.Color.LightGreen;
        
        public System.Drawing.Color skin_srcNewForeColour { get { return gc_skin_srcNew_fg; } }
        public System.Drawing.Color skin_srcNewBackColour { get { return gc_skin_srcNew_bg; } }
        public System.Drawing.Color skin_srcFinishedForeColour { get { return gc_skin_srcFinished_fg; } }
        public System.Drawing.Color skin_srcFinishedBackColour { get { return gc_skin_srcFinished_bg; } }
        public System.Drawing.Color skin_tgtNewForeColour { get { return gc_skin_tgtNew_fg; } }
        public System.Drawing.Color skin_tgtNewBackColour { get { return gc_skin_tgtNew_bg; } }
        public System.Drawing.Color skin_tgtQueuedForeColour { get { return gc_skin_tgtQueued_fg; } }
        public System.Drawing.Color skin_tgtQueuedBackColour { get { return gc_skin_tgtQueued_bg; } }
        public System.Drawing.Color skin_tgtErrorForeColour { get { return gc_skin_tgtError_fg; } }
        public System.Drawing.Color skin_tgtErrorBackColour { get { return gc_skin_tgtError_bg; } }
        public System.Drawing.Color skin_tgtFinishedForeColour { get { return gc_skin_tgtFinished_fg; } }
        public System.Drawing.Color skin_tgtFinishedBackColour { get { return gc_skin_tgtFinished_bg; } }
        /// <summary>
        /// These initial values act as defaults: loadFromRegistry passes each current value as the
        /// fallback when it reads the matching registry value.
        /// </summary>
        public bool             gb_log_enable          = false;
        public bool             gb_log_all             = false;
        public bool             gb_mode_transcode      = true;
        public bool             gb_mode_batch          = false;
        public int              gi_batchSize           = 4;
        public String           gs_enc_hwassist        = "AUTO";
        public bool             gb_enc_h265            = false;
        public int              gi_enc_res             = 1080;
        public int              gi_enc_quality         = 0;
        public bool             gb_action_deleteOnFinish = false;
        public bool             gb_monitor_subfolders      = false;
        public bool             gb_mode_autoRun            = false;
        public bool             gb_monitor_mpg             = true;
        public bool             gb_monitor_mp4             = true;
        public bool             gb_alarm_freeSpace         = false;


        /// <summary>
        /// Paths are captured here once; later changes to the working directory don't alter
        /// varBasePath.
        /// </summary>
        public Options()
        {
            // Application.StartupPath is the folder of the running executable, which can differ
            // from the working directory read on the next line.
            gs_appBasePath = Application.StartupPath;
            gs_varBasePath = Directory.GetCurrentDirectory();
            gs_registry_key = CONST_REGISTRY_KEY;
            gs_registry_base = CONST_REGISTRY_BASE;
        }
        /// <summary>
        /// Turns a stored colour string into a Color, returning defaultColour when the string is
        /// empty or not understood. It accepts "rgb(r,g,b)" with each part from 0 to 255, or the
        /// name of a public static Color property and then of a SystemColors property.
        /// </summary>
        public System.Drawing.Color f_getColour(String colorName, System.Drawing.Color defaultColour)
        {
            // Empty means nothing was stored; loadFromRegistry reads with "" as fallback, so the
            // current colour is kept.
            if (colorName == "")
                return defaultColour;
            else if (colorName.ToLower().StartsWith("rgb("))
            {
                int r, g, b;
                // Drops the four-character "rgb(" prefix and the last character: for
                // "rgb(10,20,30)" (length 13) Substring(4, 8) gives "10,20,30", split into three
                // parts.
                String[] parts = colorName.Substring(4, colorName.Length - 5)
                    .Split(',');
                // int.TryParse accepts surrounding whitespace, so "rgb(10, 20, 30)" also parses;
                // any part count other than three falls through to the default.
                if (parts.Length == 3 &&
 int.TryParse(parts[0], out r) && int.TryParse(parts[1], out g) && int.TryParse(parts[2], out b))
                {
                    // Out-of-range parts such as 300 are rejected here rather than passed to
                    // FromArgb, which would throw.
                    if (r >= 0 && r <= 255 && g >= 0 && g <= 255 && b >= 0 && b <= 255)
                    {
                        // FromArgb with three values gives a fully opaque colour.
                        return Color.FromArgb(r, g, b);
                    }
                }
                return defaultColour;
            }
            else
            {
                // Attempt generic colour or named system colour
                var colorprop = typeof(Color).GetProperty(colorName, System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.Static);
                // GetProperty without IgnoreCase is case-sensitive, so "Red" matches Color.Red but
                // "red" does not and goes on to the SystemColors lookup.
                if (colorprop != null && colorprop.PropertyType == typeof(Color))
                    return (Color)colorprop.GetValue(null);
                else
                {
                    // Named system colours such as "Window" or "WindowText" resolve here and
                    // follow the current Windows theme.
                    var syscolorprop = typeof(SystemColors).GetProperty(colorName, System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.Static);
                    // The type check rejects static properties of another type; a name found in
                    // neither class returns defaultColour.
                    if (syscolorprop != null && syscolorprop.PropertyType == typeof(Color))
                        return (Color)syscolorprop.GetValue(null);
                    else
                        return defaultColour;
                }
            }
        }
        public bool loadXML(string fileName)
        {
            return false;
        }
        /// <summary>
        /// Loads the main location first, so when a backup is flagged its values overwrite what was
        /// just read.
        /// </summary>
        public void loadREG()
        {
            loadFromRegistry(gs_registry_key, gs_registry_base);
            // check if we need to reset the backup
            if (ZENMEREXRegistry.getBool(gs_registry_key, gs_registry_base + ".BAK", "bInUse", false))
            {
                // loadRegBackup checks the flag again itself, so it is also correct to call it on
                // its own.
                loadRegBackup();
            }
        }
        /// <summary>
        /// Switches the stored location before loading, so later saveREG, saveOption and backup
        /// calls use the new location; unlike loadREG() it doesn't check for a backup.
        /// </summary>
        public void loadREG(string a_regKey, string a_registryBase)
        {
            gs_registry_key = a_regKey;
            gs_registry_base = a_registryBase;
            loadFromRegistry(a_regKey, a_registryBase);
        }
        /// <summary>
        /// Restores a snapshot made by saveRegBackup: loads it into the fields, writes them to the
        /// main location, then removes the flag.
        /// </summary>
        public void loadRegBackup()
        {
            if (ZENMEREXRegistry.getBool(gs_registry_key, gs_registry_base + ".BAK", "bInUse", false))
            {
                loadFromRegistry(gs_registry_key, gs_registry_base + ".BAK");
                // Writing the main location before clearing the flag means an interrupted restore
                // leaves the flag set, and the next loadREG repeats it.
                this.saveToRegistry(gs_registry_key, gs_registry_base);
                // deleteKey is called on the bInUse entry; the restore runs again on later loads
                // only while getBool still reads it as true.
                ZENMEREXRegistry.deleteKey(gs_registry_key, gs_registry_base + ".BAK", "bInUse");
            }
        }
        /// <summary>
        /// Reads every setting from the given location into the fields and always returns true.
        /// </summary>
        private bool loadFromRegistry(string a_regKey, string a_registryBase)
        {
            // This first group uses fixed fallbacks (0, 1 or ""), so any value missing from the
            // location resets the field rather than keeping its current value.
            gl_startX = ZENMEREXRegistry.getInt(a_regKey, a_registryBase, "gl_startX", 0);
            gl_startY = ZENMEREXRegistry.getInt(a_regKey, a_registryBase, "gl_startY", 0);
            gl_startHeight = ZENMEREXRegistry.getInt(a_regKey, a_registryBase, "gl_startHeight", 0);
            gl_startWidth = ZENMEREXRegistry.getInt(a_regKey, a_registryBase, "gl_startWidth", 0);
            // Fixed fallback for a missing run stamp, passed as it stands.
            gl_lastrun = ZENMEREXRegistry.getInt(a_regKey, a_registryBase, "gl_lastRun", 90213);
            gl_powerOnHours = ZENMEREXRegistry.getLong(a_regKey, a_registryBase, "gl_powerOnHours", 0);
            gl_powerCycleCount = ZENMEREXRegistry.getLong(a_regKey, a_registryBase, "gl_powerCycleCount", 0);
            gl_encodeHours = ZENMEREXRegistry.getLong(a_regKey, a_registryBase, "gl_encodeHours", 0);
            gl_recordHours = ZENMEREXRegistry.getLong(a_regKey, a_registryBase, "gl_recordHours", 0);
            gl_serviceInterval = ZENMEREXRegistry.getLong(a_regKey, a_registryBase, "gl_serviceInterval", 1);
            gl_lastService = ZENMEREXRegistry.getLong(a_regKey, a_registryBase, "gl_lastService", 0);
            gs_logoImage = ZENMEREXRegistry.getString(a_regKey, a_registryBase, "gs_logoImage", "");

            // From here on the fallback is the field's current value, so a missing entry leaves
            // the constructor default or an earlier load in place.
            gb_log_enable = ZENMEREXRegistry.getBool(a_regKey, a_registryBase, "gb_log_enable", gb_log_enable);
            gb_log_all = ZENMEREXRegistry.getBool(a_regKey, a_registryBase, "gb_log_all", gb_log_all);
            gs_monitorFolder = ZENMEREXRegistry.getString(a_regKey, a_registryBase, "gs_monitorFolder", gs_monitorFolder);
            gs_targetFolder = ZENMEREXRegistry.getString(a_regKey, a_registryBase, "gs_targetFolder", gs_targetFolder);
            gb_mode_transcode = ZENMEREXRegistry.getBool(a_regKey, a_registryBase, "gb_mode_transcode", gb_mode_transcode);
            gb_mode_batch = ZENMEREXRegistry.getBool(a_regKey, a_registryBase, "gb_mode_batch", gb_mode_batch);
            gi_batchSize = ZENMEREXRegistry.getInt(a_regKey, a_registryBase, "gi_batchSize", gi_batchSize);
            gs_enc_hwassist = ZENMEREXRegistry.getString(a_regKey, a_registryBase, "gs_enc_hwassist", gs_enc_hwassist);
            gb_enc_h265 = ZENMEREXRegistry.getBool(a_regKey, a_registryBase, "gb_enc_h265", gb_enc_h265);
            gi_enc_res = ZENMEREXRegistry.getInt(a_regKey, a_registryBase, "gi_enc_res", gi_enc_res);
            gi_enc_quality = ZENMEREXRegistry.getInt(a_regKey, a_registryBase, "gi_enc_quality", gi_enc_quality);
            gb_action_deleteOnFinish = ZENMEREXRegistry.getBool(a_regKey, a_registryBase, "gb_action_deleteOnFinish", gb_action_deleteOnFinish);
            gb_monitor_subfolders = ZENMEREXRegistry.getBool(a_regKey, a_registryBase, "gb_monitor_subfolders", gb_monitor_subfolders);
            gb_mode_autoRun = ZENMEREXRegistry.getBool(a_regKey, a_registryBase, "gb_mode_autoRun", gb_mode_autoRun);
            gb_monitor_mp4 = ZENMEREXRegistry.getBool(a_regKey, a_registryBase, "gb_monitor_mp4", gb_monitor_mp4);
            gb_monitor_mpg = ZENMEREXRegistry.getBool(a_regKey, a_registryBase, "gb_monitor_mpg", gb_monitor_mpg);
            gi_scheduleDelayDefault = ZENMEREXRegistry.getInt(a_regKey, a_registryBase, "gi_scheduleDelayDefault", gi_scheduleDelayDefault);
            gb_scheduleKeepTargetOrphans = ZENMEREXRegistry.getBool(a_regKey, a_registryBase, "gb_scheduleKeepTargetOrphans", gb_scheduleKeepTargetOrphans);
            gb_alarm_freeSpace = ZENMEREXRegistry.getBool(a_regKey, a_registryBase, "gb_alarm_freeSpace", gb_alarm_freeSpace);
            // Colours are read as strings with "" as fallback; f_getColour keeps the current
            // colour for an empty or unparseable entry.
            gc_skin_srcNew_bg = f_getColour(ZENMEREXRegistry.getString(a_regKey, a_registryBase, "gc_skin_srcNew_bg", ""), gc_skin_srcNew_bg);
            gc_skin_srcNew_fg = f_getColour(ZENMEREXRegistry.getString(a_regKey, a_registryBase, "gc_skin_srcNew_fg", ""), gc_skin_srcNew_fg);
            gc_skin_srcFinished_bg = f_getColour(ZENMEREXRegistry.getString(a_regKey, a_registryBase, "gc_skin_srcFinished_bg", ""), gc_skin_srcFinished_bg);
            gc_skin_srcFinished_fg = f_getColour(ZENMEREXRegistry.getString(a_regKey, a_registryBase, "gc_skin_srcFinished_fg", ""), gc_skin_srcFinished_fg);
            gc_skin_tgtNew_bg = f_getColour(ZENMEREXRegistry.getString(a_regKey, a_registryBase, "gc_skin_tgtNew_bg", ""), gc_skin_tgtNew_bg);
            gc_skin_tgtNew_fg = f_getColour(ZENMEREXRegistry.getString(a_regKey, a_registryBase, "gc_skin_tgtNew_fg", ""), gc_skin_tgtNew_fg);
            gc_skin_tgtQueued_bg = f_getColour(ZENMEREXRegistry.getString(a_regKey, a_registryBase, "gc_skin_tgtQueued_bg", ""), gc_skin_tgtQueued_bg);
            gc_skin_tgtQueued_fg = f_getColour(ZENMEREXRegistry.getString(a_regKey, a_registryBase, "gc_skin_tgtQueued_fg", ""), gc_skin_tgtQueued_fg);
            gc_skin_tgtError_bg = f_getColour(ZENMEREXRegistry.getString(a_regKey, a_registryBase, "gc_skin_tgtError_bg", ""), gc_skin_tgtError_bg);
            gc_skin_tgtError_fg = f_getColour(ZENMEREXRegistry.getString(a_regKey, a_registryBase, "gc_skin_tgtError_fg", ""), gc_skin_tgtError_fg);
            gc_skin_tgtFinished_bg = f_getColour(ZENMEREXRegistry.getString(a_regKey, a_registryBase, "gc_skin_tgtFinished_bg", ""), gc_skin_tgtFinished_bg);
            gc_skin_tgtFinished_fg = f_getColour(ZENMEREXRegistry.getString(a_regKey, a_registryBase, "gc_skin_tgtFinished_fg", ""), gc_skin_tgtFinished_fg);
            return true;
        }
        public bool saveXML(string fileName)
        {
            return false;
        }

        /// <summary>
        /// Writes one setting, chosen by its short name, to the current location; the in-memory
        /// field must already hold the new value.
        /// </summary>
        public void saveOption(string a_option)
        {
            // The string match is exact and case-sensitive; a name without a case here shows a
            // message box and writes nothing.
            switch (a_option)
            {
                case "startWidth":
                    // Int fields are written with setLong, the same call saveToRegistry uses, and
                    // read back with getInt.
                    ZENMEREXRegistry.setLong(gs_registry_key, gs_registry_base, "gl_startWidth", gl_startWidth);
                    break;
                case "startHeight":
                    ZENMEREXRegistry.setLong(gs_registry_key, gs_registry_base, "gl_startHeight", gl_startHeight);
                    break;
                case "startX":
                    ZENMEREXRegistry.setLong(gs_registry_key, gs_registry_base, "gl_startX", gl_startX);
                    break;
                case "startY":
                    ZENMEREXRegistry.setLong(gs_registry_key, gs_registry_base, "gl_startY", gl_startY);
                    break;
                case "lastRun":
                    ZENMEREXRegistry.setLong(gs_registry_key, gs_registry_base, "gl_lastRun", gl_lastrun);
                    break;
                // Writes all six counter fields together, the same ones the individual cases below
                // write one at a time.
                case "smart":
                    ZENMEREXRegistry.setLong(gs_registry_key, gs_registry_base, "gl_powerCycleCount", gl_powerCycleCount);
                    ZENMEREXRegistry.setLong(gs_registry_key, gs_registry_base, "gl_lastService", gl_lastService);
                    ZENMEREXRegistry.setLong(gs_registry_key, gs_registry_base, "gl_powerOnHours", gl_powerOnHours);
                    ZENMEREXRegistry.setLong(gs_registry_key, gs_registry_base, "gl_serviceInterval", gl_serviceInterval);
                    ZENMEREXRegistry.setLong(gs_registry_key, gs_registry_base, "gl_recordHours", gl_recordHours);
                    ZENMEREXRegistry.setLong(gs_registry_key, gs_registry_base, "gl_encodeHours", gl_encodeHours);
                    break;
                // Both the field name and the short name are accepted for each counter, so either
                // spelling writes the same value.
                case "gl_powerCycleCount":
                case "powerCycleCount":
                    ZENMEREXRegistry.setLong(gs_registry_key, gs_registry_base, "gl_powerCycleCount", gl_powerCycleCount);
                    break;
                case "gl_lastService":
                case "lastService":
                    ZENMEREXRegistry.setLong(gs_registry_key, gs_registry_base, "gl_lastService", gl_lastService);
                    break;
                case "gl_powerOnHours":
                case "powerOnHours":
                    ZENMEREXRegistry.setLong(gs_registry_key, gs_registry_base, "gl_powerOnHours", gl_powerOnHours);
                    break;
                case "gl_serviceInterval":
                case "serviceInterval":
                    ZENMEREXRegistry.setLong(gs_registry_key, gs_registry_base, "gl_serviceInterval", gl_serviceInterval);
                    break;
                case "gl_recordHours":
                case "recordHours":
                    ZENMEREXRegistry.setLong(gs_registry_key, gs_registry_base, "gl_recordHours", gl_recordHours);
                    break;
                case "gl_encodeHours":
                case "encodeHours":
                    ZENMEREXRegistry.setLong(gs_registry_key, gs_registry_base, "gl_encodeHours", gl_encodeHours);
                    break;
                case "monitorFolder":
                    ZENMEREXRegistry.setString(gs_registry_key, gs_registry_base, "gs_monitorFolder", gs_monitorFolder);
                    break;
                case "targetFolder":
                    ZENMEREXRegistry.setString(gs_registry_key, gs_registry_base, "gs_targetFolder", gs_targetFolder);
                    break;
                case "mode_batch":
                    ZENMEREXRegistry.setBool(gs_registry_key, gs_registry_base, "gb_mode_batch", gb_mode_batch);
                    break;
                case "mode_transcode":
                    ZENMEREXRegistry.setBool(gs_registry_key, gs_registry_base, "gb_mode_transcode", gb_mode_transcode);
                    break;
                case "batchSize":
                    ZENMEREXRegistry.setLong(gs_registry_key, gs_registry_base, "gi_batchSize", gi_batchSize);
                    break;
                case "log_enable":
                    ZENMEREXRegistry.setBool(gs_registry_key, gs_registry_base, "gb_log_enable", gb_log_enable);
                    break;
                case "log_all":
                    ZENMEREXRegistry.setBool(gs_registry_key, gs_registry_base, "gb_log_all", gb_log_all);
                    break;
                case "enc_hwassist":
                    ZENMEREXRegistry.setString(gs_registry_key, gs_registry_base, "gs_enc_hwassist", gs_enc_hwassist);
                    break;
                case "enc_h265":
                    ZENMEREXRegistry.setBool(gs_registry_key, gs_registry_base, "gb_enc_h265", gb_enc_h265);
                    break;
                case "enc_res":
                    ZENMEREXRegistry.setLong(gs_registry_key, gs_registry_base, "gi_enc_res", gi_enc_res);
                    break;
                case "enc_quality":
                    ZENMEREXRegistry.setLong(gs_registry_key, gs_registry_base, "gi_enc_quality", gi_enc_quality);
                    break;
                case "action_deleteOnFinish":
                    ZENMEREXRegistry.setBool(gs_registry_key, gs_registry_base, "gb_action_deleteOnFinish", gb_action_deleteOnFinish);
                    break;
                case "mode_autoRun":
                    ZENMEREXRegistry.setBool(gs_registry_key, gs_registry_base, "gb_mode_autoRun", gb_mode_autoRun);
                    break;
                case "monitor_subfolders":
                    ZENMEREXRegistry.setBool(gs_registry_key, gs_registry_base, "gb_monitor_subfolders", gb_monitor_subfolders);
                    break;
                case "monitor_mp4":
                    ZENMEREXRegistry.setBool(gs_registry_key, gs_registry_base, "gb_monitor_mp4", gb_monitor_mp4);
                    break;
                case "monitor_mpg":
                    ZENMEREXRegistry.setBool(gs_registry_key, gs_registry_base, "gb_monitor_mpg", gb_monitor_mpg);
                    break;
                // Field-name alias of "mode_autoRun"; both write the same value.
                case "gb_mode_autoRun":
                    ZENMEREXRegistry.setBool(gs_registry_key, gs_registry_base, "gb_mode_autoRun", gb_mode_autoRun);
                    break;
                case "alarm_freeSpace":
                    ZENMEREXRegistry.setBool(gs_registry_key, gs_registry_base, "gb_alarm_freeSpace", gb_alarm_freeSpace);
                    break;



                // Persists nothing for an unknown name; the message is the only feedback and it
                // blocks until dismissed.
                default:
                    MessageBox.Show("Unknown Option '" + a_option);
                    break;
            }
        }
        /// <summary>
        /// Writes every setting except skin colours to the current location.
        /// </summary>
        public void saveREG()
        {
            saveToRegistry(gs_registry_key, gs_registry_base);
        }
        /// <summary>
        /// Snapshots all settings into the ".BAK" sibling only when no snapshot is flagged, so
        /// repeated calls keep the first one until loadRegBackup restores and clears it.
        /// </summary>
        public void saveRegBackup()
        {
            if (!ZENMEREXRegistry.getBool(gs_registry_key, gs_registry_base + ".BAK", "bInUse", false))
            {
                // Data is written before the flag is set; setting the flag first would mark a
                // half-written snapshot as ready for loadREG to restore.
                saveToRegistry(gs_registry_key, gs_registry_base + ".BAK");
                ZENMEREXRegistry.setBool(gs_registry_key, gs_registry_base + ".BAK", "bInUse", true);
            }
        }
        /// <summary>
        /// Shared by saveREG, saveRegBackup and loadRegBackup, so the main and backup locations
        /// always hold the same set of values; it always returns true.
        /// </summary>
        private bool saveToRegistry(string a_key, string a_keyPath)
        {
            // Value names match those read by loadFromRegistry, so a renamed name here must change
            // there too or the setting falls back to its default on the next load.
            ZENMEREXRegistry.setLong(a_key, a_keyPath, "gl_startX", gl_startX);
            ZENMEREXRegistry.setLong(a_key, a_keyPath, "gl_startY", gl_startY);
            ZENMEREXRegistry.setLong(a_key, a_keyPath, "gl_startHeight", gl_startHeight);
            ZENMEREXRegistry.setLong(a_key, a_keyPath, "gl_startWidth", gl_startWidth);
            ZENMEREXRegistry.setLong(a_key, a_keyPath, "gl_lastRun", gl_lastrun);
            ZENMEREXRegistry.setLong(a_key, a_keyPath, "gl_powerOnHours", gl_powerOnHours);
            ZENMEREXRegistry.setLong(a_key, a_keyPath, "gl_powerCycleCount", gl_powerCycleCount);
            ZENMEREXRegistry.setLong(a_key, a_keyPath, "gl_encodeHours", gl_encodeHours);
            ZENMEREXRegistry.setLong(a_key, a_keyPath, "gl_recordHours", gl_recordHours);
            ZENMEREXRegistry.setLong(a_key, a_keyPath, "gl_serviceInterval", gl_serviceInterval);
            ZENMEREXRegistry.setLong(a_key, a_keyPath, "gl_lastService", gl_lastService);
            // gs_logoImage is written here but has no saveOption case, so it persists only through
            // a full save.
            ZENMEREXRegistry.setString(a_key, a_keyPath, "gs_logoImage", gs_logoImage);
            ZENMEREXRegistry.setString(a_key, a_keyPath, "gs_monitorFolder", gs_monitorFolder);
            ZENMEREXRegistry.setString(a_key, a_keyPath, "gs_targetFolder", gs_targetFolder);
            ZENMEREXRegistry.setBool(a_key, a_keyPath, "gb_log_enable", gb_log_enable);
            ZENMEREXRegistry.setBool(a_key, a_keyPath, "gb_log_all", gb_log_all);
            ZENMEREXRegistry.setBool(a_key, a_keyPath, "gb_mode_transcode", gb_mode_transcode);
            ZENMEREXRegistry.setBool(a_key, a_keyPath, "gb_mode_batch", gb_mode_batch);
            ZENMEREXRegistry.setLong(a_key, a_keyPath, "gi_batchSize", gi_batchSize);
            ZENMEREXRegistry.setBool(a_key, a_keyPath, "gb_mode_autoRun", gb_mode_autoRun);
            ZENMEREXRegistry.setString(a_key, a_keyPath, "gs_enc_hwassist", gs_enc_hwassist);
            ZENMEREXRegistry.setBool(a_key, a_keyPath, "gb_enc_h265", gb_enc_h265);
            ZENMEREXRegistry.setLong(a_key, a_keyPath, "gi_enc_res", gi_enc_res);
            ZENMEREXRegistry.setLong(a_key, a_keyPath, "gi_enc_quality", gi_enc_quality);
            ZENMEREXRegistry.setBool(a_key, a_keyPath, "gb_action_deleteOnFinish", gb_action_deleteOnFinish);
            ZENMEREXRegistry.setBool(a_key, a_keyPath, "gb_monitor_subfolders", gb_monitor_subfolders);
            // Int settings are stored with setLong and read back with getInt in loadFromRegistry.
            ZENMEREXRegistry.setLong(a_key, a_keyPath, "gi_scheduleDelayDefault", gi_scheduleDelayDefault);
            ZENMEREXRegistry.setBool(a_key, a_keyPath, "gb_scheduleKeepTargetOrphans", gb_scheduleKeepTargetOrphans);
            ZENMEREXRegistry.setBool(a_key, a_keyPath, "gb_monitor_mp4", gb_monitor_mp4);
            ZENMEREXRegistry.setBool(a_key, a_keyPath, "gb_monitor_mpg", gb_monitor_mpg);
            ZENMEREXRegistry.setBool(a_key, a_keyPath, "gb_alarm_freeSpace", gb_alarm_freeSpace);
            return true;
        }
    }
}
