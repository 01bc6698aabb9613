/*
 * Encrypts strings with Rijndael using a shared static key and returns Base64 text. Decryption
 * reverses the same steps.
 */
using System;
using System.Security.Cryptography;
using System.Text;
using UnityEngine;

public class MyEncrypt
{
    public static string g_keyStr = "REPLACE_WITH_32_BYTE_SECRET_KEY_";

    public static string Encryption(string input)
    {
        return MyEncrypt.ConductEncryption(input, MyEncrypt.g_keyStr);
    }

    public static string Decryption(string rawStr)
    {
        return MyEncrypt.ConductDecrypt(rawStr, MyEncrypt.g_keyStr);
    }

    private static string ConductEncryption(string _input, string _keyValue)
    {
        //获取密钥的Byte
        byte[] keyBytes = Encoding.UTF8.GetBytes(_keyValue);
        
        RijndaelManaged encryptionObj = new RijndaelManaged();
        // The UTF-8 byte length of the key must be a valid Rijndael key size (16, 24 or 32 bytes).
        // Otherwise, assigning Key throws.
        encryptionObj.Key = keyBytes;
        //声明了对初次加密的明文块（blocks）的处理方式
        encryptionObj.Mode = CipherMode.ECB;
        // ECB mode uses no IV, so the same input and key always give the same output. PKCS7 pads
        // to the 16-byte block: a 5-byte input becomes one 16-byte block, which encodes to 24
        // Base64 characters.
        encryptionObj.Padding = PaddingMode.PKCS7;
        //加密
        ICryptoTransform objEncrypt = encryptionObj.CreateEncryptor();

        //读取明文byte
        byte[] rawTextBuffer = Encoding.UTF8.GetBytes(_input);
        //加密后的Byte
        byte[] outputBuffer = objEncrypt.TransformFinalBlock(rawTextBuffer, 0, rawTextBuffer.Length);

        //密文显示
        return Convert.ToBase64String(outputBuffer, 0, outputBuffer.Length);
    }

    private static string ConductDecrypt(string _valueDense, string _keyValue)
    {
        //获取密钥的Byte
        byte[] keyBytes = Encoding.UTF8.GetBytes(_keyValue);

        //实例化RijndaelManaged加密算法对象
        RijndaelManaged decryptionObj = new RijndaelManaged();
        //为RijndaelManaged示例的Key字段赋值
        decryptionObj.Key = keyBytes;
        //声明对解密后的明文块的处理方式
        decryptionObj.Mode = CipherMode.ECB;
        decryptionObj.Padding = PaddingMode.PKCS7; //填充方式
        ICryptoTransform objDecrypt = decryptionObj.CreateDecryptor();  //由RijndaelManaged实例创建对称解密器对象

        //加密后的字符
        byte[] cipherBuffer = Convert.FromBase64String(_valueDense);
        // Convert.FromBase64String throws FormatException when the input is not valid Base64. Mode
        // and padding must match the encryption settings for the round trip to work.
        byte[] outputBuffer = objDecrypt.TransformFinalBlock(cipherBuffer, 0, cipherBuffer.Length);

        //解密后的text
        return Encoding.UTF8.GetString(outputBuffer);
    }
}
