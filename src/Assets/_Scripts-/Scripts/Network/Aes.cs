/*
 * Turns strings into base64 AES ciphertext and back, with Create building a new configured
 * instance for each call. Text goes through UTF-8 before encryption and after decryption, so any
 * Unicode text round-trips.
 */
using System;
using System.Text;

/* 패킷 암호화 (AES-256-CBC, PKCS7, base64 문자열) - 서버와 같은 키/IV 사용 */
public static class Aes
{
	private const string KEY = "AgeOfGalaxyRalmevioSecretKey2015";	// 32 bytes
	private const string IV = "AgeOfGalaxyIV_16";					// 16 bytes

	public static string EncryptString(string plainText)
	{
		using (System.Security.Cryptography.Aes aes = Create())
		{
			byte[] bytes = Encoding.UTF8.GetBytes(plainText);
			return Convert.ToBase64String(aes.CreateEncryptor().TransformFinalBlock(bytes, 0, bytes.Length));
		}
	}

	public static string DecryptString(string cipherText)
	{
		using (System.Security.Cryptography.Aes aes = Create())
		{
			// Input that is not valid base64 or does not decrypt to valid padding throws instead
			// of returning a value.
			byte[] bytes = Convert.FromBase64String(cipherText);
			return Encoding.UTF8.GetString(aes.CreateDecryptor().TransformFinalBlock(bytes, 0, bytes.Length));
		}
	}

	private static System.Security.Cryptography.Aes Create()
	{
		System.Security.Cryptography.Aes aes = System.Security.Cryptography.Aes.Create();
		// ASCII gives one byte per character, so the key and IV strings must keep lengths AES
		// accepts or these setters throw.
		aes.Key = Encoding.ASCII.GetBytes(KEY);
		aes.IV = Encoding.ASCII.GetBytes(IV);
		aes.Mode = System.Security.Cryptography.CipherMode.CBC;
		aes.Padding = System.Security.Cryptography.PaddingMode.PKCS7;
		return aes;
	}
}
