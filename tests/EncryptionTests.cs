/*
 * Checks the launcher's hash and its two ciphers by decrypting their output here, with the IV
 * taken from the front of each ciphertext.
 */
using System;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using UnityEngine;
using Xunit;

public class EncryptionTests
{
    [Fact]
    public void HashIsTheSha384HexOfItsInput()
    {
        Assert.Equal("9a0a82f0c0cf31470d7affede3406cc9aa8410671520b727044eda15b4c25532a9b5cd8aaf9cec4919d76255b6bfb00f", Account.Hash("123"));
    }

    static string Decrypt(SymmetricAlgorithm algorithm, byte[] key, byte[] data)
    {
        // The IV is one block at the start: 8 bytes for DES, 32 for Rijndael with 256-bit blocks;
        // the rest is the ciphertext.
        int iv = algorithm.BlockSize / 8;
        using (ICryptoTransform decryptor = algorithm.CreateDecryptor(key, data.Take(iv).ToArray()))
            return Encoding.UTF8.GetString(decryptor.TransformFinalBlock(data, iv, data.Length - iv));
    }

    [Fact]
    public void CiphertextsCarryTheirIvAndReadBackWithThePassword()
    {
        Shop shop = new GameObject("Lanceur").AddComponent<Shop>();

        byte[] des = Convert.FromBase64String(shop.Encrypt("secret", "Café Noir"));
        // The DES key is derived with PBKDF2 from the password, using the IV bytes as salt and
        // 1000 rounds to get 8 bytes.
        byte[] desKey = new Rfc2898DeriveBytes("secret", des.Take(8).ToArray(), 1000).GetBytes(8);
        Assert.Equal("Café Noir", Decrypt(new DESCryptoServiceProvider(), desKey, des));

        string password = "0123456789abcdef0123456789abcdef";
        byte[] rj = Convert.FromBase64String(shop.EncryptRJ256(password, "Café Noir"));
        var rijndael = new RijndaelManaged { BlockSize = 256, KeySize = 256 };
        // The Rijndael key is the 32-character password's UTF-8 bytes, used as they are.
        Assert.Equal("Café Noir", Decrypt(rijndael, Encoding.UTF8.GetBytes(password), rj));
        // A new random IV on each call makes two encryptions of the same text differ.
        Assert.NotEqual(shop.EncryptRJ256(password, "Café Noir"), shop.EncryptRJ256(password, "Café Noir"));
    }
}
