/*
 * Static helpers read, write and delete Windows registry values under HKCR, HKLM or HKCU. Each
 * public overload turns a hive, given as the enum or as text, into a RegistryKey root, with
 * anything unrecognised going to current user, then hands off to a private worker taking that
 * root. Values are kept as text: setters store the value's ToString(), and typed getters pass
 * their default in as text and convert whatever text comes back with Convert. getInt and deleteKey
 * report failures in a message box, while the other conversions let exceptions reach the caller.
 */
using System;
using Microsoft.Win32;

namespace TrayCopyAgent
{
    class ZENMEREXRegistry
    {
        /// <summary>
        /// Values start at 1, so default(ZENMEREX_REGKEY) is 0. The switches send 0 and any
        /// undefined value to HKCU.
        /// </summary>
        public enum ZENMEREX_REGKEY
        {
            HKCR = 1,
            HKLM = 2,
            HKCU = 3
        } ;

        /// <summary>
        /// There is no exception handling here, so anything the registry API throws while opening
        /// the key reaches the caller.
        /// </summary>
        public static string getString(ZENMEREX_REGKEY regKey, string a_keyPath, string a_keyName, string a_default)
        {
            RegistryKey rkey = null;
            switch (regKey)
            {
                case ZENMEREX_REGKEY.HKCR:
                    rkey = Registry.ClassesRoot;
                    break;
                case ZENMEREX_REGKEY.HKLM:
                    rkey = Registry.LocalMachine;
                    break;
                case ZENMEREX_REGKEY.HKCU:
                default:
                    rkey = Registry.CurrentUser;
                    break;
            }
            return getString(rkey, a_keyPath, a_keyName, a_default);
        }

        /// <summary>
        /// The match is case-sensitive and only on the short names, so "hklm" or
        /// "HKEY_LOCAL_MACHINE" silently reads from current user.
        /// </summary>
        public static string getString(string a_regKey, string a_keyPath, string a_keyName, string a_default)
        {
            RegistryKey rkey = null;
            switch (a_regKey)
            {
                case "HKCU":
                    rkey = Registry.CurrentUser;
                    break;

                case "HKCR":
                    rkey = Registry.ClassesRoot;
                    break;

                case "HKLM":
                    rkey = Registry.LocalMachine;
                    break;

                default:
                    rkey = Registry.CurrentUser;
                    break;
            }
            return getString(rkey, a_keyPath, a_keyName, a_default);
        }

        /// <summary>
        /// A missing key or value yields an empty string, the same as a stored empty value.
        /// </summary>
        public static string getString(ZENMEREX_REGKEY a_regKey, string a_keyPath, string a_keyName)
        {
            return getString(a_regKey, a_keyPath, a_keyName, "");
        }

        public static string getString(string a_regKey, string a_keyPath, string a_keyName)
        {
            return getString(a_regKey, a_keyPath, a_keyName, "");
        }




        /// <summary>
        /// Convert.ToBoolean accepts "True" or "False" in any case; other text such as "1" throws
        /// FormatException, which is not caught. The default goes in as bool text, so a missing
        /// value parses back to it.
        /// </summary>
        public static bool getBool(string a_regKey, string a_keyPath, string a_keyName, bool a_default)
        {
            string str = getString(a_regKey, a_keyPath, a_keyName, a_default.ToString());
            return Convert.ToBoolean(str);
        }

        /// <summary>
        /// Any conversion failure shows a message box and returns 0, so callers cannot tell an
        /// error from a stored zero. The default is Int64: a missing value with default 3000000000
        /// becomes the text "3000000000", which overflows Int32 and so yields 0 after the message.
        /// </summary>
        public static Int32 getInt(string a_regKey, string a_keyPath, string a_keyName, Int64 a_default)
        {
            string str;
            Int32 i;

            str = getString(a_regKey, a_keyPath, a_keyName, a_default.ToString());
            try
            {
                i = Convert.ToInt32(str);
            }
            catch (Exception e)
            {
                System.Windows.Forms.MessageBox.Show(e.Message, "ERROR getInt(" + a_keyPath + "/" + a_regKey + ")");
                i = 0;
            }
            return i;
        }

        /// <summary>
        /// Unlike getInt, parse errors here are not caught; FormatException or OverflowException
        /// reaches the caller.
        /// </summary>
        public static Int64 getLong(string a_regKey, string a_keyPath, string a_keyName, Int64 a_default)
        {
            string str = getString(a_regKey, a_keyPath, a_keyName, a_default.ToString());
            return Convert.ToInt64(str);
        }



        /// <summary>
        /// Opens the key read-only. If the key or value is missing, the default comes back as
        /// given, so callers must pass a string their own parser accepts.
        /// </summary>
        private static string getString(RegistryKey lx_regKey, string a_keyPath, string a_keyName, string a_default)
        {
            RegistryKey rgkLocal;
            string str = null;
            rgkLocal = lx_regKey.OpenSubKey(a_keyPath, false);
            // Nothing was opened, so there is nothing to close.
            if (rgkLocal == null)
            {
                return a_default;
            }
            object o = rgkLocal.GetValue(a_keyName);
            if (o == null)
            {
                rgkLocal.Close();
                return a_default;
            }
            // Non-string values are turned into text by ToString: a DWORD gives its signed
            // decimal, while a multi-string or binary value gives only its type name, such as
            // "System.String[]".
            str = o.ToString();
            rgkLocal.Close();
            return str;

        }

        /// <summary>
        /// The name is tried first as a whole subkey tree and, if that throws, as a value under the
        /// opened key; success of either returns true, and failure of both shows both errors and
        /// returns false.
        /// </summary>
        private static bool deleteKey(RegistryKey lx_regKey, string a_keyPath, string a_keyName)
        {
            RegistryKey rgkSrch;

            try
            {
                // A missing path gives null rather than an exception, so the next call throws
                // NullReferenceException, the value attempt throws again, and the method ends in
                // the message box with false.
                rgkSrch = lx_regKey.OpenSubKey(a_keyPath, true);
            }
            catch (Exception ex)
            {
                // Errors while opening, such as lacking write access, are reported here and
                // nothing is deleted.
                System.Windows.Forms.MessageBox.Show("deleteKey(" + a_keyPath + ", " + a_keyName + ")\n" + "Error " + ex.Message, ex.Source);
                return false;
            }
            try
            {
                rgkSrch.DeleteSubKeyTree(a_keyName);
                rgkSrch.Close();
                return true;
            }
            catch (Exception ex)
            {
                // EXCEPTION means that key is probably there but is NOT a subkey !
                // In that case attempt to delete KEY last used to get path
                try
                {
                    rgkSrch.DeleteValue(a_keyName);
                    rgkSrch.Close();
                    return true;
                }
                catch (Exception exx)
                {
                    // rgkSrch is null when the path did not exist, as traced above.
                    if (rgkSrch != null)
                        rgkSrch.Close();
                    System.Windows.Forms.MessageBox.Show(
                        "deleteKey(" + a_keyPath + ", " + a_keyName + ")\n" +
                        "Error 1: " + ex.Message + "\n" +
                        "Error 2: " + exx.Message, exx.Source);
                    return false;
                }
            }
        }

        /// <summary>
        /// Same hive mapping as getString, so an unrecognised hive deletes under current user.
        /// </summary>
        public static bool deleteKey(ZENMEREX_REGKEY regKey, string a_keyPath, string a_keyName)
        {
            RegistryKey rkey = null;
            switch (regKey)
            {
                case ZENMEREX_REGKEY.HKCR:
                    rkey = Registry.ClassesRoot;
                    break;
                case ZENMEREX_REGKEY.HKLM:
                    rkey = Registry.LocalMachine;
                    break;
                case ZENMEREX_REGKEY.HKCU:
                default:
                    rkey = Registry.CurrentUser;
                    break;
            }
            return deleteKey(rkey, a_keyPath, a_keyName);
        }

        /// <summary>
        /// Case-sensitive match, as in the text-hive getString overload.
        /// </summary>
        public static bool deleteKey(string a_regKey, string a_keyPath, string a_keyName)
        {
            RegistryKey rkey = null;
            switch (a_regKey)
            {
                case "HKCU":
                    rkey = Registry.CurrentUser;
                    break;

                case "HKCR":
                    rkey = Registry.ClassesRoot;
                    break;

                case "HKLM":
                    rkey = Registry.LocalMachine;
                    break;

                default:
                    rkey = Registry.CurrentUser;
                    break;
            }
            return deleteKey(rkey, a_keyPath, a_keyName);
        }



        public static bool setString(ZENMEREX_REGKEY a_regKey, string a_keyPath, string a_keyName, object a_keyValue)
        {
            RegistryKey rkey = null;
            switch (a_regKey)
            {
                case ZENMEREX_REGKEY.HKCR:
                    rkey = Registry.ClassesRoot;
                    break;
                case ZENMEREX_REGKEY.HKLM:
                    rkey = Registry.LocalMachine;
                    break;
                case ZENMEREX_REGKEY.HKCU:
                default:
                    rkey = Registry.CurrentUser;
                    break;
            }
            return setString(rkey, a_keyPath, a_keyName, a_keyValue);
        }

        public static bool setString(string a_regKey, string a_keyPath, string a_keyName, object a_keyValue)
        {
            RegistryKey rkey = null;
            switch (a_regKey)
            {
                case "HKCU":
                    rkey = Registry.CurrentUser;
                    break;

                case "HKCR":
                    rkey = Registry.ClassesRoot;
                    break;

                case "HKLM":
                    rkey = Registry.LocalMachine;
                    break;

                default:
                    rkey = Registry.CurrentUser;
                    break;
            }
            return setString(rkey, a_keyPath, a_keyName, a_keyValue);
        }

        /// <summary>
        /// A bool's ToString gives "True" or "False", which getBool reads back; any other object is
        /// stored as its own text.
        /// </summary>
        public static bool setBool(string a_regKey, string a_keyPath, string a_keyName, object a_keyValue)
        {
            // Windows stores bool value as string
            return (setString(a_regKey, a_keyPath, a_keyName, a_keyValue));
        }

        /// <summary>
        /// The number is stored as a string value, not a QWORD, and getLong parses that text back.
        /// </summary>
        public static bool setLong(string a_regKey, string a_keyPath, string a_keyName, object a_keyValue)
        {
            return (setString(a_regKey, a_keyPath, a_keyName, a_keyValue));
        }

        /// <summary>
        /// Opening writable first and creating only when missing leaves an existing key's other
        /// values alone; CreateSubKey also creates missing parent keys. Exceptions from opening or
        /// creating are not caught and reach the caller.
        /// </summary>
        private static bool setString(RegistryKey lx_regKey, string a_keyPath, string a_keyName, object a_keyValue)
        {
            RegistryKey rgkLocal = lx_regKey.OpenSubKey(a_keyPath, true);
            if (rgkLocal == null)
            {
                rgkLocal = lx_regKey.CreateSubKey(a_keyPath);
            }
            if (rgkLocal == null)
            {
                return false;
            }
            try
            {
                // Stored as a string value whatever the object, replacing any existing value of
                // that name whatever its type. A null a_keyValue throws here and is caught, giving
                // false.
                rgkLocal.SetValue(a_keyName, a_keyValue.ToString());
                rgkLocal.Close();
                return true;
            }
            catch
            {
                rgkLocal.Close();
                return false;
            }
        }

        /// <summary>
        /// The text is parsed as a 32-bit unsigned value and then widened to ulong. A DWORD with the
        /// high bit set comes back from the registry as a negative Int32, so negative text is taken
        /// as its 32-bit pattern. Text outside both Int32 and UInt32 range throws OverflowException.
        /// </summary>
        public static ulong getDWORD(ZENMEREX_REGKEY regKey, string a_keyPath, string a_keyName, Int64 a_default)
        {
            string str;
            ulong u;

            str = getString(regKey, a_keyPath, a_keyName, a_default.ToString());
            // Example: a stored DWORD 0xFFFFFFFF is read as "-1", converted to Int32 -1 and
            // reinterpreted as 4294967295; the text "4294967295" takes the UInt32 path to the same
            // result.
            u = str.StartsWith("-") ? unchecked((uint)Convert.ToInt32(str)) : Convert.ToUInt32(str);
            return u;
        }

        /// <summary>
        /// Same parse as the enum overload, with the hive given as text.
        /// </summary>
        public static ulong getDWORD(string regKey, string a_keyPath, string a_keyName, Int64 a_default)
        {
            ulong u;

            string str = getString(regKey, a_keyPath, a_keyName, a_default.ToString());
            u = str.StartsWith("-") ? unchecked((uint)Convert.ToInt32(str)) : Convert.ToUInt32(str);
            return u;
        }

        public static ulong getDWORD(ZENMEREX_REGKEY regKey, string a_keyPath, string a_keyName)
        {
            string str;
            ulong u;

            // With "0" as default, a missing key or value returns 0.
            str = getString(regKey, a_keyPath, a_keyName, "0");
            u = str.StartsWith("-") ? unchecked((uint)Convert.ToInt32(str)) : Convert.ToUInt32(str);
            return u;
        }

        public static ulong getDWORD(string regKey, string a_keyPath, string a_keyName)
        {
            ulong u;

            string str = getString(regKey, a_keyPath, a_keyName, "0");
            u = str.StartsWith("-") ? unchecked((uint)Convert.ToInt32(str)) : Convert.ToUInt32(str);
            return u;
        }
    }
}
