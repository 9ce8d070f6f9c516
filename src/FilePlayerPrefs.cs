/*
 * Stores PlayerPrefs-style key/value data in one JSON file under Application.persistentDataPath,
 * optionally AES-encrypted. Every public call goes through GetSaveFile, which creates the file if
 * missing and then loads and caches the model in _latestData on first use. Later calls reuse that
 * cache until ResetFilePrefs clears it. Setters change the cache and write the whole model only
 * when AutoSaveData is true, while Save always writes. Ints and floats are stored as long and
 * double, because Json.NET hands back untyped JSON numbers as those types and the getters match
 * types exactly. FileName, IsEncryptData, Password and IV must be set before the first access,
 * since both the path and the cache depend on them.
 */
using System;
using System.IO;
using UnityEngine;
using Crypto = FilePlayerPrefs.Crypto;
using Newtonsoft.Json;
using System.Collections.Generic;
using System.Linq;

public static class FilePlayerPrefs
{
    /// <summary>
    /// Combined with persistentDataPath on every read and write; changing it later does not reload
    /// an already cached model.
    /// </summary>
    public static string FileName = "data.dat";

    /// <summary>
    /// Chooses encrypted bytes or plain text for both reading and writing. A file written in the
    /// other mode fails to load, the error is logged, and an empty model is used instead.
    /// </summary>
    public static bool IsEncryptData = false;

    /// <summary>
    /// When false, setters and deletes change only the in-memory model until Save is called.
    /// </summary>
    public static bool AutoSaveData = false;

    /// <summary>
    /// Decoded from Base64 into the AES key bytes, so its decoded length must be a valid AES key
    /// size.
    /// </summary>
    public static string Password = "AAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAA=";

    /// <summary>
    /// Decoded from Base64 into the initialization vector, which AES requires to be 16 bytes.
    /// </summary>
    public static string IV = "AAAAAAAAAAAAAAAAAAAAAA==";

    /// <summary>
    /// In-memory copy of the file; it is filled lazily by GetSaveFile and dropped by
    /// ResetFilePrefs.
    /// </summary>
    private static FilePlayerPrefsModel _latestData;

    [Serializable]
    private class FilePlayerPrefsModel
    {
        [JsonProperty("data")]
        public Dictionary<string, object> data;

        public FilePlayerPrefsModel()
        {
            this.data = new Dictionary<string, object>();
        }

        /// <summary>
        /// Returns the stored value only when its runtime type equals dataType exactly; otherwise
        /// it returns defaultValue. For example, a key holding long 5 read as a string yields the
        /// default.
        /// </summary>
        public object GetValueFromKey(string key, object defaultValue, Type dataType)
        {
            object result = defaultValue;

            if (this.data.ContainsKey(key))
            {
                var value = this.data[key];
                var valueType = value.GetType();
                if(valueType == dataType)
                {
                    result = value;
                }
            }

            return result;
        }

        /// <summary>
        /// Overwrites an existing entry whatever its previous type, so one key holds one value of
        /// one type at a time.
        /// </summary>
        public void UpdateOrAddData(string key, object value)
        {
            if (this.data.ContainsKey(key))
            {
                this.data[key] = value;
            }
            else
            {
                this.data.Add(key, value);
            }
        }

        public bool HasKey(string key)
        {
            return this.data.ContainsKey(key);
        }

        public void DeleteKey(string key)
        {
            if (this.data.ContainsKey(key))
            {
                this.data.Remove(key);
            }
        }

        public void DeleteAll()
        {
            this.data.Clear();
        }
    }

    public static void SetString(string key, string value)
    {
        AddDataToSaveFile(key, value);
    }

    private static Type StringType = typeof(string);
    public static string GetString(string key, string defaultValue = "")
    {
        // A key holding a non-string value returns defaultValue.
        return Convert.ToString(GetDataFromSaveFile(key, defaultValue, StringType));
    }

    private static Type DoubleType = typeof(double);
    private static Type LongType = typeof(long);
    private static Type BoolType = typeof(bool);
    public static void SetInt(string key, int value)
    {
        // Widened to long so that the value written now and the value read back from JSON later
        // have the same type.
        AddDataToSaveFile(key, Convert.ToInt64(value));
    }

    public static int GetInt(string key, int defaultValue = 0)
    {
        // Shares long storage with GetLong. A value above int.MaxValue set through SetLong makes
        // Convert.ToInt32 throw OverflowException.
        return Convert.ToInt32(GetDataFromSaveFile(key, defaultValue, LongType));
    }

    public static void SetLong(string key, long value)
    {
        AddDataToSaveFile(key, value);
    }

    public static long GetLong(string key, long defaultValue = 0)
    {
        return Convert.ToInt64(GetDataFromSaveFile(key, defaultValue, LongType));
    }

    public static void SetFloat(string key, float value)
    {
        // Widened to double, so 0.1f is kept as roughly 0.100000001 rather than 0.1.
        AddDataToSaveFile(key, Convert.ToDouble(value));
    }

    public static float GetFloat(string key, float defaultValue = 0f)
    {
        // Reads the double storage and narrows it back to float.
        return Convert.ToSingle(GetDataFromSaveFile(key, defaultValue, DoubleType));
    }

    public static void SetBool(string key, bool value)
    {
        AddDataToSaveFile(key, value);
    }

    public static bool GetBool(string key, bool defaultValue = false)
    {
        return Convert.ToBoolean(GetDataFromSaveFile(key, defaultValue, BoolType));
    }

    public static bool HasKey(string key)
    {
        // True for a key of any stored type.
        return GetSaveFile().HasKey(key);
    }

    /// <summary>
    /// The removal reaches disk only when AutoSaveData is true, because SaveFile is called without
    /// manualSave.
    /// </summary>
    public static void DeleteKey(string key)
    {
        GetSaveFile().DeleteKey(key);
        SaveFile();
    }

    public static void DeleteAll()
    {
        GetSaveFile().DeleteAll();
        SaveFile();
    }

    /// <summary>
    /// Only used if AutoSaveData is false
    /// </summary>
    public static void Save()
    {
        // manualSave bypasses the AutoSaveData check in SaveFile.
        SaveFile(true);
    }

    public static List<string> GetAllKeys()
    {
        if(GetSaveFile() != null)
        {
            // Returns a new list, so later changes to the store do not alter it.
            return GetSaveFile().data.Select(x => x.Key).ToList();
        }

        return new List<string>();
    }

    /// <summary>
    /// Only drops the cache; the next access reloads from disk and loses any changes not yet saved.
    /// </summary>
    public static void ResetFilePrefs()
    {
        _latestData = null;
    }

    /// <summary>
    /// Never returns null. Read, decrypt or parse failures are logged and replaced with an empty
    /// model.
    /// </summary>
    private static FilePlayerPrefsModel GetSaveFile()
    {
        // Runs on every call, so a file deleted at runtime is recreated empty even while a cache
        // exists.
        CheckSaveFileExists();

        if (_latestData == null)
        {
            string json = string.Empty;
            if (IsEncryptData)
            {
                try
                {
                    json = Crypto.DecryptFromBytes(File.ReadAllBytes(GetPathToSave()), Password, IV);
                }
                catch (Exception e)
                {
                    Debug.LogException(new Exception("FilePlayerPrefs: Error decrypting file"));
                }
            }
            else
            {
                try
                {
                    json = File.ReadAllText(GetPathToSave());
                }
                catch (Exception e)
                {
                    Debug.LogException(new Exception("FilePlayerPrefs: Error reading file"));
                }
            }

            try
            {
                // An empty string, left by a failed read, makes Json.NET return null, which falls
                // through to the new empty model below.
                _latestData = JsonConvert.DeserializeObject<FilePlayerPrefsModel>(json);
            }
            catch (Exception e)
            {
                Debug.LogException(new Exception("FilePlayerPrefs: Error opening file"));
            }

            if (_latestData == null)
            {
                _latestData = new FilePlayerPrefsModel();
            }
        }

        return _latestData;
    }

    private static string GetPathToSave()
    {
        return Path.Combine(Application.persistentDataPath, FileName);
    }

    private static object GetDataFromSaveFile(string key, object defaultValue, Type dataType)
    {
        return GetSaveFile().GetValueFromKey(key, defaultValue, dataType);
    }

    private static void AddDataToSaveFile(string key, object value)
    {
        GetSaveFile().UpdateOrAddData(key, value);
        SaveFile();
    }

    private static void SaveFile(bool manualSave = false)
    {
        if (AutoSaveData || manualSave)
        {
            var saveFileData = GetSaveFile();
            // Always writes the whole model, replacing the file's previous contents.
            WriteToSaveFile(JsonConvert.SerializeObject(saveFileData));
        }
    }

    private static void WriteToSaveFile(string data)
    {
        if (IsEncryptData)
        {
            // The byte-based Crypto methods encrypt the JSON; the Base64 string methods are not
            // used for the file.
            File.WriteAllBytes(GetPathToSave(), Crypto.EncryptToBytes(data, Password, IV));
        }
        else
        {
            // StreamWriter replaces any existing file and writes UTF-8.
            StreamWriter writer = new StreamWriter(GetPathToSave());
            writer.Write(data);
            writer.Close();
        }
    }

    private static void CheckSaveFileExists()
    {
        if (!DoesSaveFileExist())
        {
            CreateNewSaveFile();
        }
    }

    private static bool DoesSaveFileExist()
    {
        return File.Exists(GetPathToSave());
    }

    private static void CreateNewSaveFile()
    {
        // Writes the JSON of an empty model, encrypted when IsEncryptData is set, so the first
        // read has valid content.
        WriteToSaveFile(JsonConvert.SerializeObject(new FilePlayerPrefsModel()));
    }

    /// <summary>
    /// Two pairs of AES helpers that both decode key and IV from Base64. EncryptAES and DecryptAES
    /// exchange Base64 text, while EncryptToBytes and DecryptFromBytes exchange raw bytes. Text
    /// encrypted by one pair is decrypted by the matching pair of the same kind.
    /// </summary>
    public static class Crypto
    {
        public static string EncryptAES(string plainText, string password, string iv)
        {
            byte[] encrypted;

            using (System.Security.Cryptography.AesCryptoServiceProvider aes = new System.Security.Cryptography.AesCryptoServiceProvider())
            {
                aes.Key = Convert.FromBase64String(password);
                aes.IV = Convert.FromBase64String(iv);

                // CBC with PKCS7 padding; decryption must use the same key, IV, mode and padding.
                aes.Mode = System.Security.Cryptography.CipherMode.CBC;
                aes.Padding = System.Security.Cryptography.PaddingMode.PKCS7;

                System.Security.Cryptography.ICryptoTransform encryptor = aes.CreateEncryptor(aes.Key, aes.IV);

                using (MemoryStream msEncrypt = new MemoryStream())
                {
                    using (System.Security.Cryptography.CryptoStream csEncrypt = new System.Security.Cryptography.CryptoStream(msEncrypt, encryptor, System.Security.Cryptography.CryptoStreamMode.Write))
                    {
                        using (StreamWriter swEncrypt = new StreamWriter(csEncrypt))
                        {
                            swEncrypt.Write(plainText);
                        }
                        // Read only after the StreamWriter is disposed, because disposing flushes
                        // the final padded block into the memory stream.
                        encrypted = msEncrypt.ToArray();
                    }
                }
            }

            return Convert.ToBase64String(encrypted);
        }

        public static string DecryptAES(string encryptedText, string password, string iv)
        {
            string plaintext = null;
            // Expects the Base64 output of EncryptAES. A wrong key or IV usually fails with a
            // CryptographicException when padding is removed.
            byte[] encrypted = Convert.FromBase64String(encryptedText);

            using (System.Security.Cryptography.AesCryptoServiceProvider aes = new System.Security.Cryptography.AesCryptoServiceProvider())
            {
                aes.Key = Convert.FromBase64String(password);
                aes.IV = Convert.FromBase64String(iv);

                aes.Mode = System.Security.Cryptography.CipherMode.CBC;
                aes.Padding = System.Security.Cryptography.PaddingMode.PKCS7;

                System.Security.Cryptography.ICryptoTransform decryptor = aes.CreateDecryptor(aes.Key, aes.IV);

                using (MemoryStream msDecrypt = new MemoryStream(encrypted))
                {
                    using (System.Security.Cryptography.CryptoStream csDecrypt = new System.Security.Cryptography.CryptoStream(msDecrypt, decryptor, System.Security.Cryptography.CryptoStreamMode.Read))
                    {
                        using (StreamReader srDecrypt = new StreamReader(csDecrypt))
                        {
                            plaintext = srDecrypt.ReadToEnd();
                        }
                    }
                }
            }

            return plaintext;
        }

        public static byte[] EncryptToBytes(string plainText, string password, string iv)
        {
            return EncryptStringToBytes(plainText, Convert.FromBase64String(password), Convert.FromBase64String(iv));
        }

        public static string DecryptFromBytes(byte[] cipherText, string password, string iv)
        {
            return DecryptStringFromBytes(cipherText, Convert.FromBase64String(password), Convert.FromBase64String(iv));
        }

        private static byte[] EncryptStringToBytes(string plainText, byte[] Key, byte[] IV)
        {
            // Check arguments.
            if (plainText == null || plainText.Length <= 0)
            {
                // An empty plain text throws, but the serialized model is never empty.
                throw new ArgumentNullException("plainText");
            }
            if (Key == null || Key.Length <= 0)
            {
                throw new ArgumentNullException("Key");
            }
            if (IV == null || IV.Length <= 0)
            {
                throw new ArgumentNullException("IV");
            }

            byte[] encrypted;

            // RijndaelManaged defaults to a 128-bit block with CBC and PKCS7, which matches AES
            // when the key is 16, 24 or 32 bytes.
            using (System.Security.Cryptography.RijndaelManaged rijAlg = new System.Security.Cryptography.RijndaelManaged())
            {
                rijAlg.Key = Key;
                rijAlg.IV = IV;

                // Create an encryptor to perform the stream transform.
                System.Security.Cryptography.ICryptoTransform encryptor = rijAlg.CreateEncryptor(rijAlg.Key, rijAlg.IV);

                using (MemoryStream msEncrypt = new MemoryStream())
                {
                    using (System.Security.Cryptography.CryptoStream csEncrypt = new System.Security.Cryptography.CryptoStream(msEncrypt, encryptor, System.Security.Cryptography.CryptoStreamMode.Write))
                    {
                        using (StreamWriter swEncrypt = new StreamWriter(csEncrypt))
                        {
                            //Write all data to the stream.
                            swEncrypt.Write(plainText);
                        }
                        // Taken after the writer is disposed so the last encrypted block is
                        // included.
                        encrypted = msEncrypt.ToArray();
                    }
                }
            }

            // Return the encrypted bytes from the memory stream.
            return encrypted;
        }

        private static string DecryptStringFromBytes(byte[] cipherText, byte[] Key, byte[] IV)
        {
            // Check arguments.
            if (cipherText == null || cipherText.Length <= 0)
            {
                // An empty file throws here; GetSaveFile catches it and logs it.
                throw new ArgumentNullException("cipherText");
            }
            if (Key == null || Key.Length <= 0)
            {
                throw new ArgumentNullException("Key");
            }
            if (IV == null || IV.Length <= 0)
            {
                throw new ArgumentNullException("IV");
            }

            // Declare the string used to hold the decrypted text.
            string plaintext = null;

            using (System.Security.Cryptography.RijndaelManaged rijAlg = new System.Security.Cryptography.RijndaelManaged())
            {
                rijAlg.Key = Key;
                rijAlg.IV = IV;

                // Create a decryptor to perform the stream transform.
                System.Security.Cryptography.ICryptoTransform decryptor = rijAlg.CreateDecryptor(rijAlg.Key, rijAlg.IV);

                // Create the streams used for decryption.
                using (MemoryStream msDecrypt = new MemoryStream(cipherText))
                {
                    using (System.Security.Cryptography.CryptoStream csDecrypt = new System.Security.Cryptography.CryptoStream(msDecrypt, decryptor, System.Security.Cryptography.CryptoStreamMode.Read))
                    {
                        using (StreamReader srDecrypt = new StreamReader(csDecrypt))
                        {
                            // Read the decrypted bytes from the decrypting stream
                            // and place them in a string.
                            plaintext = srDecrypt.ReadToEnd();
                        }
                    }
                }
            }

            return plaintext;
        }
    }
}
