/*
 * Saves one object of any class with a public parameterless constructor to a file under Unity's
 * persistent data path. Save serializes it to JSON with LitJson, appends an "[END]" marker,
 * encrypts the text with AES through the nested Crypt class, and writes the Base64 result as a
 * length-prefixed BinaryWriter string. Load reverses each step, removes the marker and everything
 * after it, and maps the JSON back into T. The file name sits in one static field shared by every
 * call, so a name passed to Save or Load stays in effect for later calls that pass none.
 */
using System;
using System.Security.Cryptography;
using System.Text;
using System.Text.RegularExpressions;
using System.IO;
using UnityEngine;
using LitJson;

public class SaveDataMgr
{
    // ファイル名を定数ではなく変数で指定できるように
    private static string myFileName = "elnebex006_2";
    
    /// <summary>
    /// ファイル名を変更するメソッド
    /// </summary>
    /// <param name="name">セーブデータファイル名</param>
    public static void SetFileName(string name)
    {
        myFileName = name;
    }

    /// <summary>
    /// セーブ
    /// </summary>
    /// <remarks>
    /// セーブデータの保存
    /// </remarks>
    /// <param name="saveData">セーブデータのクラス型の引数</param>
    /// <param name="name">セーブデータファイル名</param>
    public static void Save<T>(T saveData, string name = null) where T : class, new()
    {
        // A null or empty name keeps the current file name, and a non-empty one replaces it for
        // this call and all later ones.
        if (!string.IsNullOrEmpty(name))
        {
            SetFileName(name);
        }
        
        //セーブデータのシリアライズ化
        string jsonData = JsonMapper.ToJson(saveData);
        // Decrypt returns extra characters after the real text, and Load uses this marker to find
        // where the JSON ends.
        jsonData += "[END]";
        
        //データをAES方式で暗号化
        string cryptedData = Crypt.Encrypt(jsonData);
        
        //暗号化したデータをファイルに書き込み
        var filePath = GetFilePath();
        // FileMode.Create truncates an existing file, so each save fully replaces the previous
        // one.
        var fileStream = new FileStream(filePath, FileMode.Create, FileAccess.Write);
        var writer = new BinaryWriter(fileStream);
        // BinaryWriter.Write(string) puts a length prefix before the UTF-8 bytes, and Load relies
        // on it by reading with ReadString.
        writer.Write(cryptedData);
        fileStream.Flush();
        // Closing the writer also closes the file stream under it.
        writer.Close();
    }
    
    /// <summary>
    /// ロード
    /// </summary>
    /// <remarks>
    /// セーブデータのロード
    /// </remarks>  
    /// <param name="name">セーブデータファイル名</param>
    public static T Load<T>(string name = null) where T : class, new()
    {
        if (!string.IsNullOrEmpty(name))
        {
            SetFileName(name);
        }
        
        var filePath = GetFilePath();
        // When no file exists, the result is a fresh T, so the caller gets default values rather
        // than null.
        T saveData = new T();
        
        if (File.Exists(filePath))
        {
            using (FileStream file = new FileStream(filePath, FileMode.Open, FileAccess.Read)){
                BinaryReader reader = new BinaryReader(file);

                if (reader != null)
                {
                    string cryptedData = reader.ReadString();
                    string jsonData = Crypt.Decrypt(cryptedData);
                    // The regex drops the marker together with the trailing NUL characters that
                    // Decrypt leaves behind.
                    jsonData = Regex.Replace(jsonData, @"\[END\].*$", string.Empty); // 終端文字削除
                    
                    saveData = JsonMapper.ToObject<T>(jsonData);
                    
                    reader.Close();
                }
            }               
        }
        return saveData;
    }
    
    /// <summary>
    /// ファイルパス
    /// </summary>
    private static string GetFilePath() 
    {
        // Joins the path with a forward slash, and the name may be changed at any time through
        // SetFileName.
        return Application.persistentDataPath + "/" + myFileName;
    }
        
    /// <summary>
    /// 暗号化、復号
    /// </summary>
    private class Crypt
    {
        /// <summary>
        /// The key and IV are used as their UTF-8 bytes, so each must encode to exactly 16 bytes to
        /// match the 128-bit sizes set below. Changing either one makes files written before the
        /// change unreadable.
        /// </summary>
        private const string AesIV = @"AES_IV_16_CHARS_"; // 初期化ベクトル(16文字、変更してもよい)
        private const string AesKey = @"AES_KEY_16_CHARS"; // 暗号鍵

        /// <summary>
        /// 暗号化
        /// </summary>
        /// <param name="text">暗号化したい文字列</param>
        public static string Encrypt(string text)
        {       
            RijndaelManaged aes = new RijndaelManaged();
            aes.BlockSize = 128;
            aes.KeySize = 128;
            // PKCS7 pads the plaintext up to the next multiple of 16 bytes, so 20 bytes become 32,
            // and a length that is already a multiple of 16 gains a whole extra block.
            aes.Padding = PaddingMode.PKCS7;
            aes.Mode = CipherMode.CBC;
            aes.Key = Encoding.UTF8.GetBytes(AesKey);
            aes.IV = Encoding.UTF8.GetBytes(AesIV);
                     
            ICryptoTransform encrypt = aes.CreateEncryptor();
            MemoryStream encryptStream = new MemoryStream();
            CryptoStream cryptStream = new CryptoStream(encryptStream, encrypt, CryptoStreamMode.Write);
            byte[] bytes = Encoding.UTF8.GetBytes(text);
            cryptStream.Write(bytes, 0, bytes.Length);
            // FlushFinalBlock writes the last padded block, and without it the ciphertext would
            // lack its final block.
            cryptStream.FlushFinalBlock();
            byte[] encrypted = encryptStream.ToArray();
            
            // Base64 turns the binary ciphertext into a string that BinaryWriter can store.
            return Convert.ToBase64String(encrypted);
        }
        
        /// <summary>
        /// 復号
        /// </summary>
        /// <param name="cryptText">暗号化された文字列</param>
        public static string Decrypt(string cryptText)
        {
            RijndaelManaged aes = new RijndaelManaged();
            aes.BlockSize = 128;
            aes.KeySize = 128;
            aes.Padding = PaddingMode.PKCS7;
            aes.Mode = CipherMode.CBC;
            aes.Key = Encoding.UTF8.GetBytes(AesKey);
            aes.IV = Encoding.UTF8.GetBytes(AesIV);
            
            ICryptoTransform decrypt = aes.CreateDecryptor();
            var cryptBytes = Convert.FromBase64String(cryptText);
            // The buffer is as long as the ciphertext, which is longer than the plaintext by the
            // padding, so the tail stays zero. For example, a 20-byte text encrypted to 32 bytes
            // leaves 12 zero bytes, which decode to NUL characters.
            var bytes = new byte[cryptBytes.Length];
            var text = "";
            MemoryStream decryptStream = new MemoryStream(cryptBytes);
            CryptoStream cryptStream = new CryptoStream(decryptStream, decrypt, CryptoStreamMode.Read);
            // With throwOnEndOfStream set to false, reading stops quietly when the decrypted data
            // runs out before the buffer is full.
            cryptStream.ReadAtLeast(bytes, bytes.Length, false);
            text = Encoding.UTF8.GetString(bytes);   
            
            return text;
        }
    }
}
