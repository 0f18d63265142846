/*
 * Static settings store kept as named values under one key in the current user's registry hive;
 * one product-key value can also be read and written in the local machine hive. Every property
 * reads or writes the registry on each access, with no caching. Strings are stored as REG_SZ and
 * the size limit as a DWORD. The alternative password and product key pass through Crypto, which
 * ties them to the current Windows user. Missing keys or values read as empty strings, which the
 * boolean and numeric getters turn into defaults. Registry failures are logged and rethrown as
 * ApplicationException.
 */
using Microsoft.Win32;
using System;
using System.Linq;

namespace ADPhotoEditor.Utils
{
    public class Options
    {
        public const string REG_PATH = @"Software\SyveRio\ADPhotoEditor";

        private static string CUSTOM_ATTRIBUTES = "CustomAttributes";
        private static string PRODUCT_KEY = "ProductKey";
        private static string PRODUCT_KEY_CLEAN = "ProductKeyClean";
        private static string USER_ID = "UniqueID";
        private static string ALT_USER = "AlternativeUsername";
        private static string ALT_PASS = "AlternativePassword";
        private static string SIZE_LIMIT = "PhotoSizeLimit";
        private static string USE_CURRENT_DOMAIN = "UseCurrentDomain";
        private static string CUSTOM_DOMAIN = "CustomDomain";        
        private static string USE_CURRENT_USER = "UseCurrentUser";
        private static string SAVE_CREDENTIALS = "UseCredentialManager";
        private static string USERNAME = "Username";
        private static string PASSWORD = "Pwd";

        public static string AlternativeUsername
        {
            get { return ReadValue(USERNAME); }
            set { WriteValue(USERNAME, value); }
        }

        /// <summary>
        /// Kept in the registry as Crypto.Encrypt output (DPAPI) under the value named by PASSWORD;
        /// an empty stored value is returned as is, without decrypting.
        /// </summary>
        public static string AlternativePassword
        {
            get
            {
                string password = ReadValue(PASSWORD);
                if (!string.IsNullOrEmpty(password))
                {
                    password = Crypto.Decrypt(password);
                }
                return password;
            }
            set { WriteValue(PASSWORD, Crypto.Encrypt(value)); }
        }

        public static bool UseCredentialManager
        {
            // A missing or empty value means true, so all three Use* flags default to on. Any
            // other text must parse as a boolean: "False" gives false, while "no" throws
            // FormatException.
            get { string use_man = ReadValue(SAVE_CREDENTIALS); return string.IsNullOrEmpty(use_man) || bool.Parse(use_man); }
            // bool.ToString writes "True" or "False", which bool.Parse reads back.
            set { WriteValue(SAVE_CREDENTIALS, value.ToString()); }
        }

        public static bool UseCurrentUser
        {
            get { string use_user = ReadValue(USE_CURRENT_USER); return string.IsNullOrEmpty(use_user) || bool.Parse(use_user); }
            set { WriteValue(USE_CURRENT_USER, value.ToString()); }
        }

        public static string CustomDomain
        {
            get { return ReadValue(CUSTOM_DOMAIN); }
            set { WriteValue(CUSTOM_DOMAIN, value); }
        }

        public static bool UseCurrentDomain
        {
            get { string use_dom = ReadValue(USE_CURRENT_DOMAIN); return string.IsNullOrEmpty(use_dom) || bool.Parse(use_dom); }
            set { WriteValue(USE_CURRENT_DOMAIN, value.ToString()); }
        }

        public static int PhotoSizeLimit
        {
            get
            {
                string size = ReadValue(SIZE_LIMIT);
                // Defaults to 100 when unset. A stored DWORD comes back through ReadValue as its
                // string form, so 250 reads as "250" and int.Parse returns 250.
                if (string.IsNullOrEmpty(size))
                    return 100;
                else
                    return int.Parse(size);
            }
            // Uses the int overload, so the limit is stored as a DWORD rather than as text.
            set { WriteValue(SIZE_LIMIT, value); }
        }

        public static string UserID
        {
            get
            {
                string id = ReadValue(USER_ID);
                // Created lazily: the first read generates a GUID in format "N" (32 hex digits, no
                // hyphens) and stores it. Later reads return the same ID.
                if (string.IsNullOrEmpty(id))
                {
                    id = Guid.NewGuid().ToString("N");
                    WriteValue(USER_ID, id);
                }
                return id;
            }
        }

        public static bool IsFirstStart
        {
            get
            {
                // True while the product key value is absent or empty. Writing a non-empty key
                // ends it, since Encrypt turns non-empty text into non-empty Base64; writing an
                // empty key keeps it true.
                return string.IsNullOrEmpty(ReadValue(PRODUCT_KEY));
            }
        }

        public static string ProductKey
        {
            get
            {
                string enc = ReadValue(PRODUCT_KEY);
                if (!string.IsNullOrEmpty(enc))
                {
                    // Decrypts only when non-empty, as AlternativePassword does. The stored text
                    // must have come from Encrypt for the same Windows user, or Base64 decoding or
                    // Unprotect throws.
                    enc = Crypto.Decrypt(enc);
                }
                return enc;
            }
            set
            {
                WriteValue(PRODUCT_KEY, Crypto.Encrypt(value));
            }
        }

        /// <summary>
        /// Stored exactly as given, without passing through Crypto.
        /// </summary>
        public static string ProductKeyClean
        {
            get
            {
                return ReadValue(PRODUCT_KEY_CLEAN);
            }
            set
            {
                WriteValue(PRODUCT_KEY_CLEAN, value);
            }
        }

        /// <summary>
        /// Uses the same value name in the local machine hive. Any failure to create or write the
        /// key there surfaces as ApplicationException.
        /// </summary>
        public static string ProductKeyCleanLocalMachine
        {
            get
            {
                return ReadValueLocalMachine(PRODUCT_KEY_CLEAN);
            }
            set
            {
                WriteValueLocalMachine(PRODUCT_KEY_CLEAN, value);
            }
        }

        public static string CustomADAttributes
        {
            get { return ReadValue(CUSTOM_ATTRIBUTES); }
            set { WriteValue(CUSTOM_ATTRIBUTES, value); }
        }

        private static void WriteValue(string ValueName, string Value)
        {
            Options.WriteValue(ValueName, Value, RegistryValueKind.String);
        }

        private static void WriteValue(string ValueName, int Value)
        {
            Options.WriteValue(ValueName, Value, RegistryValueKind.DWord);
        }

        private static void WriteValueLocalMachine(string ValueName, string Value)
        {
            Options.WriteValueLocalMachine(ValueName, Value, RegistryValueKind.String);
        }

        private static string ReadValue(string ValueName)
        {
            RegistryKey rk = null;
            string val = string.Empty;
            try
            {
                rk = Registry.CurrentUser.OpenSubKey(REG_PATH);
                // A missing key or value yields the empty string instead of an error.
                // GetValueNames is checked first, so an absent value is never read.
                if (rk != null && rk.GetValueNames().Contains(ValueName))
                {
                    // ToString turns any stored kind into text, which the typed getters parse
                    // back.
                    val = rk.GetValue(ValueName, string.Empty).ToString();
                }
            }
            catch (Exception ex)
            {
                ex.Log("Error reading " + ValueName + " setting from registry");
                // The error is logged first, then wrapped, so callers see one exception type with
                // the registry error kept as InnerException.
                throw new ApplicationException("Error reading " + ValueName + " setting from registry.", ex);
            }
            finally
            {
                // Closed in finally, so the key handle is released on both success and failure.
                if (rk != null)
                    rk.Close();
            }
            return val;
        }

        private static string ReadValueLocalMachine(string ValueName)
        {
            RegistryKey rk = null;
            string val = string.Empty;
            try
            {
                rk = Registry.LocalMachine.OpenSubKey(REG_PATH);
                if (rk != null && rk.GetValueNames().Contains(ValueName))
                {
                    val = rk.GetValue(ValueName, string.Empty).ToString();
                }
            }
            catch (Exception ex)
            {
                ex.Log("Error reading " + ValueName + " setting from registry");
                throw new ApplicationException("Error reading " + ValueName + " setting from registry.", ex);
            }
            finally
            {
                if (rk != null)
                    rk.Close();
            }
            return val;
        }

        private static void WriteValue(string ValueName, object Value, RegistryValueKind RegType)
        {
            RegistryKey rk = null;
            try
            {
                // CreateSubKey opens the key, or creates it on the first write, so writes work on
                // a fresh profile.
                rk = Registry.CurrentUser.CreateSubKey(REG_PATH);
                // An empty string is written as is. A null value makes SetValue throw, which
                // surfaces as ApplicationException.
                rk.SetValue(ValueName, Value, RegType);
            }
            catch (Exception ex)
            {
                ex.Log("Error writing to registry");
                throw new ApplicationException("Error writing to registry.", ex);
            }
            finally
            {
                if (rk != null)
                    rk.Close();
            }
        }

        private static void WriteValueLocalMachine(string ValueName, object Value, RegistryValueKind RegType)
        {
            RegistryKey rk = null;
            try
            {
                rk = Registry.LocalMachine.CreateSubKey(REG_PATH);
                rk.SetValue(ValueName, Value, RegType);
            }
            catch (Exception ex)
            {
                ex.Log("Error writing to registry");
                throw new ApplicationException("Error writing to registry.", ex);
            }
            finally
            {
                if (rk != null)
                    rk.Close();
            }
        }
    }
}
