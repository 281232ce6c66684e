/*
 * Stores strings, ints and floats in PlayerPrefs, each under the MD5 hex of its key plus
 * PlayerPrefsDefine.playerPrefix, with the value encrypted by DesCipher using KeyPrefix plus the
 * key as passphrase. The getters also read an older layout, named by the hash of the bare key and
 * encrypted with KeyPrefix alone; a value found there is rewritten in the current layout and the
 * old entry deleted. A key missing from both layouts reads as an empty string or 0.
 */
using System.Security.Cryptography;
using System.Text;
using UnityEngine;
public static class SaveData
{
    //加密秘钥前缀
    private const string KeyPrefix = "CIPHER_KEY_PREFIX";

    #region 默认保存存储

    #region 保存
    //存储变量（根据value类型进行重载）
    public static void SetString(string key, string value)
    {
        // The entry name includes the player prefix while the passphrase uses the bare key, so
        // every key gets its own passphrase.
        string saveKey = HashKey(key + PlayerPrefsDefine.playerPrefix);
        string encodeValue = string.Empty;
        string cipherKey = KeyPrefix + key;
        DesCipher cipher = new DesCipher();

        encodeValue = cipher.Encrypt(value, cipherKey);

        PlayerPrefs.SetString(saveKey, encodeValue);
    }

    public static void SetInt(string key, int value)
    {
        string saveKey = HashKey(key + PlayerPrefsDefine.playerPrefix);
        string encodeValue = string.Empty;
        string cipherKey = KeyPrefix + key;
        DesCipher cipher = new DesCipher();

        // Stored as text; GetInt parses it back and returns 0 when that fails.
        encodeValue = cipher.Encrypt(value.ToString(), cipherKey);

        PlayerPrefs.SetString(saveKey, encodeValue);
    }

    public static void SetFloat(string key, float value)
    {
        string encodeValue = string.Empty;
        string saveKey = HashKey(key + PlayerPrefsDefine.playerPrefix);
        string cipherKey = KeyPrefix + key;
        DesCipher cipher = new DesCipher();

        encodeValue = cipher.Encrypt(value.ToString(), cipherKey);

        PlayerPrefs.SetString(saveKey, encodeValue);
    }
    #endregion

    #region 获取
    //重载 获得string float int类型 3种
    public static string GetString(string key)
    {
        string saveKey = HashKey(key + PlayerPrefsDefine.playerPrefix);
        string encodeValue;
        string decodeValue = string.Empty;

        if (PlayerPrefs.HasKey(saveKey))
        {
            encodeValue = PlayerPrefs.GetString(saveKey);

            DesCipher cipher = new DesCipher();
            cipher.DecryptStringFromBytes(encodeValue, KeyPrefix + key, out decodeValue);

            return decodeValue;
        }

        // 兼容原保存方法
        saveKey = HashKey(key);

        // Older layout. The value is rewritten by SetString, and the old entry is deleted only
        // after the new entry decrypts to the same text.
        if (PlayerPrefs.HasKey(saveKey))
        {
            encodeValue = PlayerPrefs.GetString(saveKey);

            DesCipher oldCipher = new DesCipher();
            oldCipher.DecryptStringFromBytes(encodeValue, KeyPrefix, out decodeValue);
            SetString(key, decodeValue);

            // 新值保存成功后删除原类型变量
            saveKey = HashKey(key + PlayerPrefsDefine.playerPrefix);
            if (PlayerPrefs.HasKey(saveKey))
            {
                string checkValue = string.Empty;
                oldCipher.DecryptStringFromBytes(PlayerPrefs.GetString(saveKey), KeyPrefix + key, out checkValue);

                if (decodeValue == checkValue)
                {
                    DeleteKey(key);
                }
            }
            return decodeValue;
        }

        return string.Empty;
    }


    public static int GetInt(string key)
    {
        string saveKey = HashKey(key + PlayerPrefsDefine.playerPrefix);
        string encodeValue;
        string decodeValue = string.Empty;
        if (PlayerPrefs.HasKey(saveKey))
        {
            encodeValue = PlayerPrefs.GetString(saveKey);

            int result = 0;
            DesCipher cipher = new DesCipher();
            cipher.DecryptStringFromBytes(encodeValue, KeyPrefix + key, out decodeValue);

            // A value that does not parse as int reads as 0 instead of throwing.
            if (int.TryParse(decodeValue, out result))
            {
                return result;
            }
            else
            {
                return 0;
            }
        }

        // 兼容原保存方法
        saveKey = HashKey(key);

        if (PlayerPrefs.HasKey(saveKey))
        {
            encodeValue = PlayerPrefs.GetString(saveKey);

            DesCipher oldCipher = new DesCipher();
            oldCipher.DecryptStringFromBytes(encodeValue, KeyPrefix, out decodeValue);
            // int.Parse throws on a non-numeric old value, before anything is rewritten or
            // deleted.
            SetInt(key, int.Parse(decodeValue));

            saveKey = HashKey(key + PlayerPrefsDefine.playerPrefix);
            if (PlayerPrefs.HasKey(saveKey))
            {
                string checkValue = string.Empty;
                oldCipher.DecryptStringFromBytes(PlayerPrefs.GetString(saveKey), KeyPrefix + key, out checkValue);

                if (decodeValue == checkValue)
                {
                    DeleteKey(key);
                }
            }

            // Deletes the old entry whatever the check above found.
            DeleteKey(key); // 删除原类型变量
            return int.Parse(decodeValue);
        }

        return 0;
    }

    public static float GetFloat(string key)
    {
        string saveKey = HashKey(key + PlayerPrefsDefine.playerPrefix);
        string encodeValue;
        string decodeValue = string.Empty;
        if (PlayerPrefs.HasKey(saveKey))
        {
            encodeValue = PlayerPrefs.GetString(saveKey);

            DesCipher cipher = new DesCipher();
            cipher.DecryptStringFromBytes(encodeValue, KeyPrefix + key, out decodeValue);

            // float.Parse throws when the decrypted text is not a number, unlike GetInt's
            // TryParse.
            return float.Parse(decodeValue);
        }

        // 兼容原保存方法
        saveKey = HashKey(key);

        if (PlayerPrefs.HasKey(saveKey))
        {
            encodeValue = PlayerPrefs.GetString(saveKey);

            DesCipher oldCipher = new DesCipher();
            oldCipher.DecryptStringFromBytes(encodeValue, KeyPrefix, out decodeValue);
            SetFloat(key, float.Parse(decodeValue));

            saveKey = HashKey(key + PlayerPrefsDefine.playerPrefix);
            if (PlayerPrefs.HasKey(saveKey))
            {
                string checkValue = string.Empty;
                oldCipher.DecryptStringFromBytes(PlayerPrefs.GetString(saveKey), KeyPrefix + key, out checkValue);

                if (decodeValue == checkValue)
                {
                    DeleteKey(key);
                }
            }

            DeleteKey(key); // 删除原类型变量
            return float.Parse(decodeValue);
        }

        return 0;
    }
    #endregion

    #region 移除方法
    public static void DeleteAltKey(string key)
    {
        //拼接保存名 移除key键值对
        string saveKey = HashKey(key + PlayerPrefsDefine.playerPrefix);
        // Removes only the current-layout entry that the setters write.
        PlayerPrefs.DeleteKey(saveKey);
    }

    public static void DeleteKey(string key)
    {
        // Removes only the older-layout entry, named by the hash of the bare key; DeleteAltKey
        // removes the current one.
        string saveKey = HashKey(key);
        PlayerPrefs.DeleteKey(saveKey);
    }
    #endregion

    #region 判读含有KEY值
    //检查是否含有这个key值的变量
    public static bool HasKey(string key)
    {
        //判断是否有此键内值
        string saveKey = HashKey(key);
        // The prefixed name that the setters write, or the old form that the getters still read.
        return PlayerPrefs.HasKey(HashKey(key + PlayerPrefsDefine.playerPrefix)) || PlayerPrefs.HasKey(saveKey);
    }
    #endregion
    #endregion
    #region 内部调用的方法
    //生成保存名
    public static string HashKey(string key)
    {
        // MD5 gives 16 bytes and "X2" writes each as two uppercase hex digits, so every name is 32
        // characters; a byte of 10 becomes "0A".
        MD5 md5 = MD5.Create();
        byte[] bytes = Encoding.UTF8.GetBytes(key);
        byte[] result = md5.ComputeHash(bytes);
        md5.Dispose();
        StringBuilder sb = new StringBuilder();
        for (int i = 0; i < result.Length; i++)
        {
            sb.Append(result[i].ToString("X2"));
        }
        return sb.ToString();
    }
    #endregion
}
