/*
 * Wraps BouncyCastle RSA helpers: the static constructor turns the pk text into an RSA private key
 * and prepares one shared SHA1withRSA signer that RSASignJavaBouncyCastle feeds to produce Base64
 * signatures. EncryptByPrivateKey and DecryptByPublicKey cut data into chunks no larger than the
 * engine's input block size, run each through the static engine fields and join the outputs,
 * converting between UTF-8 text and Base64.
 */
using System;
using UnityEngine;
using System.Security.Cryptography;
using System.Text;
using Org.BouncyCastle.Crypto;
using System.Collections.Generic;
using Org.BouncyCastle.Security;
using Org.BouncyCastle.Asn1;
using Org.BouncyCastle.Crypto.Parameters;

public  class RSAUtils
{
    public const string pk = "MIICdQIBADANBgkqhkiG9w0BAQEFAASCAl8wggJbAgMLLeHFTKBfWtRR5THPkALKhERf3H4I/qTNQnzh7ssXbg1Hh6spILuF7OnLLteTvDEMTld2akksmXVMYMsBV5AcXtBg7MTIomaJFjGtWOAwTJ6WHXLEYxJVCdQ2gr3SOmgDM4kMtjccK6YMX/x9gDVjHgWqeo40iX3AQT8sXGjOJ0950KLCYcDDICVNsDWT6vuf/G9jGXfNid0Cu90AVMXH827rC5uVkURs/gqcyVI6lbdl7vf9VjFuUgH/CCOu+MJyUu8WNyN6yO5GDDbML29MENfyMSUUUa5vkbZbS0aVkagcTUOXndf0oe0DCiOSWMFl5Uyanm7WPE69GqzoeEMX1rZTaT8i8z4964+A2CVVSVwlwgyTJ7Ke4Wetz94VIsHbpMdteLSL2eofqtnfJcGm1p4uVcf8zPAFb0kRDti8FHkU2PqI+oLb2mR7aGDlV/yGEVAwUnEt3hr3oNQuLCrKEevPEuBlGot2g1invQEXGxMMGM5pKNUkhEqJC4m8r+rYNxlU2NUVgENgzgszUUfzPSyFPsH4z7dnFtD3seszaG6bDD5reZKOnQSpDF6vM/dbFhbiHk5kkanGqtqmeeljPcFJfXIY67e0/KlDktHBc8zI7yIIUfGrg+5Ng1/YuEj2tS3VIzXhN7pj5lq4T46t8RC/qDgNt1vcSEJL//2nMgqdPQ0ESJ6PenJHBT57tAmqsROGkS15KlMk1fqusQBosiZFqst1P7OdWcTSSAa4qOO3rfh//WRHd6jE3kyFqWEyvgCs+FgMY7Yf8TnNUeVuLnBrxNKkrCcT";
    public const string pubKey = "MFwwDQYJKoZIhvcNAQEBBQADSwAwSAJBAJi/2O+iLDzX9WdoSwDaF///QWGh655cEki8iQMazlL0nq/59XeLZOgEPfLruXOa/TtfyYmFOFRXKh7k4h8rYfECAwEAAQ==";

    public static IAsymmetricBlockCipher encryptEngine;
    public static IAsymmetricBlockCipher decEngine;
    public static ISigner signer;

    /// <summary>
    /// Runs once before first use of the class; if pk fails to decode or parse, the type
    /// initializer throws and every later access to RSAUtils fails with
    /// TypeInitializationException.
    /// </summary>
    static RSAUtils()
    {
        RsaKeyParameters privKey = (RsaKeyParameters)PrivateKeyFactory.CreateKey(Convert.FromBase64String(pk));
        signer = SignerUtilities.GetSigner("SHA1withRSA");
        signer.Init(true, privKey); //for signature
    }

    /// <summary>
    /// 得到BouncyCastle公钥
    /// </summary>
    /// <param name="s">base64公钥文件字符串</param>
    /// <returns></returns>
    private static AsymmetricKeyParameter GetPublicKeyParameter(string s)
    {
        // Stripping carriage returns, line feeds and spaces lets wrapped key text decode; the
        // bytes are then read as DER public-key info by PublicKeyFactory.
        s = s.Replace("\r", "").Replace("\n", "").Replace(" ", "");
        byte[] publicInfoByte = Convert.FromBase64String(s);
        Asn1Object pubKeyObj = Asn1Object.FromByteArray(publicInfoByte);// 这里也可以从流中读取，从本地导入
        return PublicKeyFactory.CreateKey(publicInfoByte);
    }
    /// <summary>
    /// 得到BouncyCastle私钥
    /// </summary>
    /// <param name="s">base64私钥文件字符串</param>
    /// <returns></returns>
    private static AsymmetricKeyParameter GetPrivateKeyParameter(string s)
    {
        s = s.Replace("\r", "").Replace("\n", "").Replace(" ", "");
        byte[] privateInfoByte = Convert.FromBase64String(s);
        return PrivateKeyFactory.CreateKey(privateInfoByte);
    }
    /// <summary>
    /// 加密
    /// </summary>
    /// <param name="s"></param>
    /// <returns></returns>
    public static string EncryptByPrivateKey(string s)
    {
        // Read before the try block, so a failure here propagates instead of becoming a null
        // result.
        int inputBlockSize = encryptEngine.GetInputBlockSize();

        // Any exception inside, including one from a null s or an engine error, yields null rather
        // than propagating.
        try
        {
            byte[] data = Encoding.UTF8.GetBytes(s);
            List<byte> total_encdata = new List<byte>();
            int offSet = 0;
            // With 250 bytes and a block size of 100, passes process 100, 100 and then 50 bytes,
            // the size shrinking to the 50 remaining before the last pass, and offSet reaching 250
            // ends the loop.
            while (true)
            {
                total_encdata.AddRange(encryptEngine.ProcessBlock(data, offSet, Math.Min(inputBlockSize, data.Length - offSet)));
                offSet += inputBlockSize;
                if (offSet >= data.Length)
                    break;
                if (data.Length - offSet < inputBlockSize)
                    inputBlockSize = data.Length - offSet;
            }
            return Convert.ToBase64String(total_encdata.ToArray());
        }
        catch (Exception) { return null; }
    }
    /// <summary>
    /// 解密
    /// </summary>
    /// <param name="s"></param>
    /// <returns></returns>
    public static string DecryptByPublicKey(string s)
    {
        // A null s throws here, outside the try, rather than returning null.
        s = s.Replace("\r", "").Replace("\n", "").Replace(" ", "");
        int inputBlockSize = decEngine.GetInputBlockSize();

        try
        {
            // Invalid Base64 throws FormatException here, which the catch turns into a null
            // result.
            byte[] data = System.Convert.FromBase64String(s);
            List<byte> total_encdata = new List<byte>();
            int offSet = 0;
            while (true)
            {
                // No Math.Min is applied here; the shrink below keeps the final block inside the
                // data, so 256 bytes with block size 128 give exactly two blocks.
                total_encdata.AddRange(decEngine.ProcessBlock(data, offSet, inputBlockSize));
                offSet += inputBlockSize;
                if (offSet >= data.Length)
                    break;
                if (data.Length - offSet < inputBlockSize)
                    inputBlockSize = data.Length - offSet;
            }
            return Encoding.UTF8.GetString(total_encdata.ToArray());
        }
        catch (Exception) { return null; }
    }

    /// <summary>
    /// BC的签名（SHA1 withRSA）
    /// </summary>
    /// <param name="data">源数据</param>
    /// <param name="encoding">Encoding编码格式</param>
    /// <returns></returns>
    public static string RSASignJavaBouncyCastle(string data, string encoding = "UTF-8")
    {
        // An unknown encoding name makes GetEncoding throw, and nothing here catches it.
        byte[] signData = Encoding.GetEncoding(encoding).GetBytes(data);
        signer.BlockUpdate(signData, 0, signData.Length);
        return Convert.ToBase64String(signer.GenerateSignature());
    }

    public struct RSAKEY
    {
        public string PublicKey { get; set; }
        public string PrivateKey { get; set; }
    }
}
