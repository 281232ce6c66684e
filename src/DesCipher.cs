using System;
using System.Text;
using System.Security.Cryptography;
using System.IO;

/// <summary>
/// Provides methods to encrypt and decrypt strings.
/// </summary>
public class DesCipher : CipherBase
{
	/// <summary>
	/// Encrypt and decrypt must use the same count, or the derived keys differ.
	/// </summary>
	const int PasswordIterations = 1000;

	/// <summary>
	/// Encrypt the given text and give the byte array back as a base 64 string.
	/// </summary>
	/// <param name="text">The text to encrypt.</param>
	/// <param name="password">The pasword for encryption.</param>
	/// <returns>The encrypted text as a base64-encoded string.</returns>
	public string Encrypt(string text, string password)
	{
		// Check arguments
		if (text == null)
			text = string.Empty;
		if (string.IsNullOrEmpty(password))
			password = "porraNenhuma";

		DESCryptoServiceProvider desProvider = new DESCryptoServiceProvider();
		
		// The output is an 8-byte random IV followed by the DES ciphertext, all Base64 encoded.
		// The IV also salts the PBKDF2 key, and 8 bytes is the DES key size.
		desProvider.GenerateIV();
		
		var keyGenerator = new Rfc2898DeriveBytes(password, desProvider.IV, PasswordIterations);
		var key = keyGenerator.GetBytes(8);

		// Create the stream.
		using (MemoryStream ms = new MemoryStream())
		{
			// Create encryptor that transforms a stream.
			using (CryptoStream cs = new CryptoStream(ms, desProvider.CreateEncryptor(key, desProvider.IV), CryptoStreamMode.Write))
			{
				// Write IV to the destination stream.
				ms.Write(desProvider.IV, 0, desProvider.IV.Length);

				// Write encrypted text to destination stream.
				var plainBytes = System.Text.Encoding.UTF8.GetBytes(text);
				// The IV was written to ms before any ciphertext, so the decryptor can read it
				// first.
				cs.Write(plainBytes, 0, plainBytes.Length);
				cs.FlushFinalBlock();

				// Return base 64 encoded string.
				return Convert.ToBase64String(ms.ToArray());

			}
		}
	}

	/// <summary>
	/// Decrypts the given base64-encoded ciphertext with the given password.
	/// </summary>
	/// <param name="encryptedText">The base64-encoded ciphertext.</param>
	/// <param name="decryptedText">The returned plaintext as string.</param>
	/// <param name="password">The password to decrypt the text.</param>
	/// <returns>True, if the decryption succeeded, false otherwise.</returns>
	public bool DecryptStringFromBytes(string encryptedText, string password, out string decryptedText)
	{		

		// Init out value.
		decryptedText = string.Empty;

		// Check arguments.
		if (string.IsNullOrEmpty(encryptedText) || string.IsNullOrEmpty(password))
		{
			decryptedText = string.Empty;
			return false;
		}

		// Bad Base64 and padding errors from a wrong password end in the catch, which returns
		// false with empty text.
		try
		{
			var encryptedData = Convert.FromBase64String(encryptedText);

			// Create the stream.
			using (MemoryStream ms = new MemoryStream(encryptedData))
			{
				// Create the desProvider and get IV from stream.
				var desProvider = new DESCryptoServiceProvider();

				// Get IV from the buffer.
				var IV = new byte[8];
				// Reading the IV leaves the stream at the start of the ciphertext for the
				// CryptoStream.
				ms.Read(IV, 0, IV.Length);

				// Get the key from the given password and the iv.
				var keyGenerator = new Rfc2898DeriveBytes(password, IV, PasswordIterations);
				var key = keyGenerator.GetBytes(8);

				// Create decrption stream.
				using (CryptoStream cs = new CryptoStream(ms, desProvider.CreateDecryptor(key, IV), CryptoStreamMode.Read))
				{
					// StreamReader defaults to UTF-8, matching the encoding used in Encrypt.
					using (var sr = new StreamReader(cs))
					{
						// Read the decrypted bytes from the decrypting stream.
						decryptedText = sr.ReadToEnd();

						// Return sucess.
						return true;
					}
				}
			}
		}
		catch (Exception e)
		{
			Console.WriteLine(e);
			decryptedText = string.Empty;
			return false;
		}
	}
}
