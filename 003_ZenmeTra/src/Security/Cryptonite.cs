/*
 * Builds the symmetric crypto streams with .NET's own cryptography (AES, the standard form of
 * Rijndael; the key's length of 16, 24 or 32 bytes sets the key size). The key-only overloads use
 * CBC with PKCS7 padding and derive the IV from the key (its MD5 hash, one 16-byte block), so what
 * an encryption stream writes, a decryption stream with the same key reads back.
 */
using System.IO;
using System.Security.Cryptography;

namespace ZenmeTra.Security
{
	public static class Cryptonite
	{
		public static SymmetricAlgorithm RijndaelFactory(CipherMode mode, PaddingMode padding)
		{
			SymmetricAlgorithm algorithm = Aes.Create();
			algorithm.Mode = mode;
			algorithm.Padding = padding;
			return algorithm;
		}

		public static CryptoStream createEncryptionStream(byte[] key, Stream stream)
		{
			SymmetricAlgorithm algorithm = RijndaelFactory(CipherMode.CBC, PaddingMode.PKCS7);
			return new CryptoStream(stream, algorithm.CreateEncryptor(key, MD5.HashData(key)), CryptoStreamMode.Write);
		}

		public static CryptoStream createDecryptionStream(byte[] key, Stream stream)
		{
			return createDecryptionStream(RijndaelFactory(CipherMode.CBC, PaddingMode.PKCS7), stream, key, MD5.HashData(key));
		}

		public static CryptoStream createDecryptionStream(SymmetricAlgorithm algorithm, Stream stream, byte[] key, byte[] iv)
		{
			return new CryptoStream(stream, algorithm.CreateDecryptor(key, iv), CryptoStreamMode.Read);
		}
	}
}
