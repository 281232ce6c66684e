/*
 * Keeps a process-wide store of string, int, float, bool and long values in a Hashtable and
 * persists it to a text file under Application.persistentDataPath, DES-encrypted by default. The
 * static constructor loads that file the first time the class is used, decrypting the encrypted
 * copy when it exists and parsing it with XMLReader and XMLReaderMain. Setters, Remove and Clear
 * change only memory and raise the dirty flag. Nothing reaches disk until Save, which serializes
 * through XMLWrite and EscapeValue, optionally encrypts, writes one file and deletes the other.
 */
using System.Collections;
using System.Collections.Generic;
using System.Security.Cryptography;
using System.Text;
using System.IO;
using UnityEngine;

public static class ErrorLogger
{

    #region 内部变量定义

    //读取的临时集合 读取xml中的所有内容
    private static readonly Hashtable data = new Hashtable();
    //是否需要存储 判断标志
    static bool dataChange = false;
    //用于存储的xml文件 写入内容
    static string saveXmlStr = string.Empty;
    //用于读取的xml文件内容
    static string loadXmlStr = string.Empty;
    //分隔符 身份标识
    private const string M_STR_TOKEN = ";";

    /// <summary>
    /// Together with ";" this marks the lines that divide entries and the key, value and type name
    /// inside them; EscapeValue puts "&amp;x" before every ";" and ":" in keys and values, so
    /// stored text never forms a bare separator line.
    /// </summary>
    private const string M_STR_TOKEN1 = ":";
    //信息切分
    static string[] tokenStrs = new string[2] { M_STR_TOKEN, M_STR_TOKEN1 };//区分标志 ";" ":"

    //存储地址 不加密和加密的文件
    static readonly string filePath = Application.persistentDataPath + "/member.xml";
    /// <summary>
    /// On load the encrypted file wins over the plain one. Save writes the file that matches
    /// encryptOnSave and deletes the other.
    /// </summary>
    static readonly string filePath_encrypt = Application.persistentDataPath + "/member_encrypt.xml";

    //是否已加密 判断标志
    static bool isEncode = false;
    //保存时是否加密 判断标志
    static bool encryptOnSave = true;

    //DES秘钥
    static byte[] desKey;

    #endregion

    #region 引擎加载后执行的自动方法
    static ErrorLogger()
    {
        // Loading alone does not count as a change. The key built next is eight ASCII bytes, four
        // fixed characters plus the first four of SystemInfo.deviceUniqueIdentifier, so the
        // encrypted file decrypts correctly only where that prefix matches.
        dataChange = false;
        //获得加密字符串
        desKey = Encoding.ASCII.GetBytes("Apqm" + SystemInfo.deviceUniqueIdentifier.Substring(0, 4));

        if (File.Exists(filePath_encrypt))
        {
            string file = File.ReadAllText(filePath_encrypt);//读取已经编码过的XML
            // Set before decrypting, so IsLoaded reports true even when decryption fails below.
            isEncode = true;//表示已经加密

            try
            {
                //解密加密过的file
                loadXmlStr = Decrypt(file);
            }
            catch (System.Exception e)
            {

                // A failed decrypt is logged and the store starts empty; the file stays on disk
                // until a Save with changes overwrites it.
                Debug.LogException(e);
                loadXmlStr = string.Empty;
            }

        }
        //检查是否有此文件
        else if (File.Exists(filePath))
        {
            loadXmlStr = File.ReadAllText(filePath);
        }

        if (!string.IsNullOrEmpty(loadXmlStr))
        {
            // Removes one trailing "\n" and then one "\r" before it, so text ending in
            // "System.Int32\r\n" leaves the last type name as "System.Int32" and XMLReaderMain
            // still recognizes it.
            if (loadXmlStr[loadXmlStr.Length - 1] == '\n')
            {
                loadXmlStr = loadXmlStr.Substring(0, loadXmlStr.Length - 1);
                if (loadXmlStr.Length > 0)
                {
                    if (loadXmlStr[loadXmlStr.Length - 1] == '\r')
                    {
                        loadXmlStr = loadXmlStr.Substring(0, loadXmlStr.Length - 1);
                    }
                }
            }

            try
            {
                XMLReader();//根据分隔符进行切分
            }
            catch (System.Exception e)
            {
                Debug.LogException(e);
                // A parse error can leave data partly filled, so it is wiped; Clear also sets
                // dataChange, so the next Save replaces the unreadable file.
                Clear();    //xml文件有误自动重置
            }
        }
    }
    #endregion

    #region 查询成员变量
    //检查是否存储了这个key值的变量
    public static bool Contains(string key)
    {
        //hash集合中是否含有字符串key
        return data.ContainsKey(key);
    }
    #endregion

    #region 保存成员变量
    //存储变量（根据value类型进行重载）
    public static void SetString(string key, string value)
    {
        // The value is stored boxed as a string; GetString reads any stored type through ToString,
        // but the typed getters throw on a string.
        if (!data.ContainsKey(key))
        {
            data.Add(key, value);
        }
        else
        {
            data[key] = value;
        }

        dataChange = true;
    }
    public static void SetInt(string key, int value)
    {
        // Boxed as int: reading this key with GetLong or GetFloat throws InvalidCastException,
        // because unboxing needs the exact type.
        if (!data.ContainsKey(key))
        {
            data.Add(key, value);
        }
        else
        {
            data[key] = value;
        }

        dataChange = true;
    }
    public static void SetFloat(string key, float value)
    {
        if (!data.ContainsKey(key))
        {
            data.Add(key, value);
        }
        else
        {
            data[key] = value;
        }

        dataChange = true;
    }
    public static void SetBool(string key, bool value)
    {
        if (!data.ContainsKey(key))
        {
            data.Add(key, value);
        }
        else
        {
            data[key] = value;
        }

        dataChange = true;
    }
    public static void SetLong(string key, long value)
    {
        if (!data.ContainsKey(key))
        {
            data.Add(key, value);
        }
        else
        {
            data[key] = value;
        }

        dataChange = true;
    }
    #endregion

    #region 查询成员变量
    //重载 获得string float int bool long类型 5种
    public static string GetString(string key)
    {
        if (data.ContainsKey(key))
        {
            // Works for every stored type via ToString; a key whose value is null returns null,
            // the same as a missing key.
            return data[key]?.ToString();
        }

        return null;
    }

    public static string GetOrSetString(string key, string defaultValue)
    {
        if (!data.ContainsKey(key))
        {
            // A missing key gets the default stored and marked changed, so it is written at the
            // next Save, unless the default is null, which XMLWrite skips.
            data.Add(key, defaultValue);
            dataChange = true;
            return defaultValue;
        }

        return data[key]?.ToString();
    }

    public static int GetInt(string key)
    {
        if (data.ContainsKey(key))
        {
            // Unboxing needs the exact type: a key stored by SetLong or loaded as System.Int64
            // throws InvalidCastException here, and a null value throws too.
            return (int)data[key];
        }

        return 0;
    }

    public static int GetOrSetInt(string key, int defaultValue)
    {
        if (!data.ContainsKey(key))
        {
            data.Add(key, defaultValue);
            dataChange = true;
            return defaultValue;
        }

        return (int)data[key];
    }

    public static long GetLong(string key)
    {
        if (data.ContainsKey(key))
        {
            return (long)data[key];
        }
        return 0;
    }

    public static long GetOrSetLong(string key, long defaultValue)
    {
        if (!data.ContainsKey(key))
        {
            data.Add(key, defaultValue);
            dataChange = true;
            return defaultValue;
        }

        return (long)data[key];
    }

    public static float GetFloat(string key)
    {
        if (data.ContainsKey(key))
        {
            return (float)data[key];
        }

        return 0f;
    }

    public static float GetOrSetFloat(string key, float defaultValue)
    {
        if (!data.ContainsKey(key))
        {
            data.Add(key, defaultValue);
            dataChange = true;
            return defaultValue;
        }

        return (float)data[key];
    }

    public static bool GetBool(string key)
    {
        // A missing key reads as false; the short-circuit keeps the cast from running on it.
        return data.ContainsKey(key) && (bool)data[key];
    }

    public static bool GetOrSetBool(string key, bool defaultValue)
    {
        if (!data.ContainsKey(key))
        {
            data.Add(key, defaultValue);
            dataChange = true;
            return defaultValue;
        }

        return (bool)data[key];
    }
    #endregion

    #region 移除方法:清除成员变量
    //根据key删除
    public static void Remove(string key)
    {
        // Removing a missing key leaves the table as it was but still sets the flag, so Save
        // rewrites the file.
        data.Remove(key);
        dataChange = true;
    }

    //清空
    public static void Clear()
    {
        data.Clear();
        dataChange = true;
    }
    #endregion

    #region 内部调用的方法
    //缓存地址加密判断
    public static bool IsLoaded()
    {
        // True only when the encrypted file existed at load, whether or not it decrypted; it never
        // changes after the constructor.
        return isEncode;
    }

    //设置个加密锁
    public static void SetEncryption(bool b)
    {
        // Takes effect at the next Save, which picks both the file name and whether to encrypt.
        encryptOnSave = b;
    }
    #endregion

    #region 执行修改文件生成xml文件
    //执行修改文件
    public static void Save()
    {
        // With no change since load nothing is written, so calling SetEncryption alone does not
        // move the data to the other file.
        if (dataChange)
        {
            try
            {
                XMLWrite();//根据key，value 和data键值对保存数据 生成字符串
                //是否采取加密
                string str = encryptOnSave ? Encrypt(saveXmlStr) : saveXmlStr;

                File.WriteAllText(encryptOnSave ? filePath_encrypt : filePath, str);//保存xml文件写入磁盘
                // Deleting the other copy keeps the next load from reading stale data; File.Delete
                // throws nothing when that file is absent.
                File.Delete(encryptOnSave ? filePath : filePath_encrypt);

                // saveXmlStr only carries the text from XMLWrite to this write, so it is emptied
                // on both paths.
                saveXmlStr = string.Empty;
            }
            catch (System.Exception e)
            {
                // A failed save keeps the in-memory store, still marked as changed for the next Save.
                Debug.LogException(e);
                saveXmlStr = string.Empty;
            }
        }
    }
    #endregion

    #region 一、XML写入的方法 根据键值对data 往缓存字符串写入数据（文件遍历）
    private static void XMLWrite()
    {
        // Hashtable enumeration order is not defined, so entry order in the file can differ
        // between saves; reading does not depend on it.
        System.Collections.IDictionaryEnumerator Enumerator = data.GetEnumerator();
        StringBuilder xmlData = new StringBuilder();
        bool start = true;
        while (Enumerator.MoveNext())
        {
            // A null value is left out, so it reads back as a missing key.
            if (Enumerator.Value == null)
            {
                continue;
            }

            // The entry separator goes before every entry but the first, so the text neither
            // starts nor ends with one.
            if (!start)
            {
                xmlData.Append("\n");
                xmlData.Append(M_STR_TOKEN);
                xmlData.Append("\n");
            }

            start = false;
            xmlData.Append(EscapeValue(Enumerator.Key.ToString(), tokenStrs));
            xmlData.Append("\n");
            xmlData.Append(M_STR_TOKEN1);
            xmlData.Append("\n");
            xmlData.Append(EscapeValue(Enumerator.Value.ToString(), tokenStrs));
            xmlData.Append("\n");
            xmlData.Append(M_STR_TOKEN1);
            xmlData.Append("\n");
            // Writes the runtime type's full name, which XMLReaderMain maps back: key "hp" with
            // int value 5 becomes "hp\n:\n5\n:\nSystem.Int32".
            xmlData.Append(Enumerator.Value.GetType());
        }

        saveXmlStr = xmlData.ToString();
    }
    #endregion

    #region 二、XML读取的方法/子方法 根据key 返回所需的数据（文件写入）
    //根据区分字符切分
    private static void XMLReader()
    {
        // Entries are split on the "\n;\n" lines that XMLWrite puts between them, and each entry
        // on its "\n:\n" lines into key, value and type name. Fewer than three parts, or a
        // duplicate key, throws, and the constructor catches it.
        string[] Strings = loadXmlStr.Split(new string[] { "\n" + M_STR_TOKEN + "\n" }, System.StringSplitOptions.RemoveEmptyEntries);
        foreach (string str in Strings)
        {
            // None keeps empty parts, so positions stay fixed and an empty value still leaves the
            // type name at index 2.
            string[] rowStrings = str.Split(new string[] { "\n" + M_STR_TOKEN1 + "\n" }, System.StringSplitOptions.None);

            //Hashtable添加数据的方式之一是add方法
            data.Add(UnescapeValue(rowStrings[0], tokenStrs), XMLReaderMain(rowStrings[2], UnescapeValue(rowStrings[1], tokenStrs)));

            // Parts beyond the third are ignored after this warning.
            if (rowStrings.Length > 3)
            {
                Debug.LogWarning("\nFile Have " + rowStrings.Length + " Rows\n");
            }
        }
    }

    #endregion

    #region 三、文本文件转义设置ErrorLogger.Save()/文本转义ErrorLogger.XMLReader()
    /// 用token字串的的每个字作为区分不同表格的标识
    /// 用token字符串表中的第一个字符串作为内容与区分字串冲突的替换字符串
    /// 
    //encode 编码
    public static string EscapeValue(string Str, string[] token)
    {
        // "&x" is escaped first so that prefixes already in the input stay apart from those added
        // below; then each token gets an "&x" prefix, e.g. "a;b" becomes "a&x;b".
        Str = Str.Replace("&x", "&x0x;");
        for (int i = 0; i < token.Length; i++)
        {
            Str = Str.Replace(token[i], "&x" + token[i]);
        }
        return Str;
    }
    //decode 解码
    //反转 &x替换
    public static string UnescapeValue(string Str, string[] token)
    {
        int i = 0;
        for (; i < token.Length; i++)
        {
            // Undoes EscapeValue in reverse order. Trace for "&x": escaping gives "&x0x;" and then
            // "&x0x&x;"; here "&x;" turns it back into "&x0x;", and the last Replace yields "&x".
            Str = Str.Replace("&x" + token[i], token[i]);
        }
        Str = Str.Replace("&x0x;", "&x");

        return Str;
    }
    #endregion

    #region des加密文件
    private static string Encrypt(string value)
    {
        if (string.IsNullOrEmpty(value))
        {
            return string.Empty;
        }

        // Key and IV are both desKey, matching Decrypt, which needs the same pair.
        DESCryptoServiceProvider des = new DESCryptoServiceProvider();
        MemoryStream memStream = new MemoryStream();
        CryptoStream crypStream = new CryptoStream(memStream, des.CreateEncryptor(desKey, desKey), CryptoStreamMode.Write);
        StreamWriter sWriter = new StreamWriter(crypStream);

        sWriter.Write(value);
        sWriter.Flush();
        // FlushFinalBlock writes the padded last block; without it the output is cut short and
        // Decrypt fails.
        crypStream.FlushFinalBlock();
        sWriter.Flush();

        // GetBuffer can be longer than the data written, so only Length bytes are encoded to
        // Base64.
        return System.Convert.ToBase64String(memStream.GetBuffer(), 0, (int)memStream.Length);
    }
    #endregion

    #region des解密文件
    private static string Decrypt(string value)
    {
        if (string.IsNullOrEmpty(value))
        {
            return string.Empty;
        }

        DESCryptoServiceProvider des = new DESCryptoServiceProvider();
        // Input must be the Base64 text Encrypt produced; other text makes FromBase64String throw,
        // which the constructor catches.
        byte[] buffer = System.Convert.FromBase64String(value);
        MemoryStream memStream = new MemoryStream(buffer);
        CryptoStream crypStream = new CryptoStream(memStream, des.CreateDecryptor(desKey, desKey), CryptoStreamMode.Read);
        StreamReader sReader = new StreamReader(crypStream);

        return sReader.ReadToEnd();
    }
    #endregion

    #region 二（2）XML读取的方法 XMLReader()的子方法 为了xml反序列化更类型安全（根据类型进行划分）
    private static object XMLReaderMain(string typeStr, string str)
    {
        // Recognizes the five type names XMLWrite produces for the setters' types; a malformed
        // number makes Convert throw, which the constructor turns into a reset.
        if (typeStr == "System.String")
        {
            return str.ToString();
        }
        else if (typeStr == "System.Int32")
        {
            return System.Convert.ToInt32(str);
        }
        else if (typeStr == "System.Single")
        {
            return System.Convert.ToSingle(str);
        }
        else if (typeStr == "System.Boolean")
        {
            return System.Convert.ToBoolean(str);
        }
        else if (typeStr == "System.Int64")
        {
            return System.Convert.ToInt64(str);
        }
        else
        {
            // An unknown type name is logged and the key loads with a null value, which GetString
            // returns as null and the next Save drops.
            Debug.LogError("Can't Reader This Type: " + typeStr);
        }

        return null;
    }

    #endregion
}
