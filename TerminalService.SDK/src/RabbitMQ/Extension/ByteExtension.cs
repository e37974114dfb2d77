using Newtonsoft.Json;
using System;
using System.IO;
using System.Runtime.Serialization;
using System.Security.Cryptography;
using System.Text;

namespace TerminalService.SDK.RabbitMQ.Extension
{
	/// <summary>
	/// Методы расширения byte.
	/// </summary>
	public static class ByteExtension
	{
		/// <summary>
		/// Засифровать данные.
		/// </summary>
		/// <param name="data">Набор данных.</param>
		/// <param name="key">Ключ.</param>
		/// <param name="iv">Вектор инициализации.</param>
		/// <returns>Зашифрованные данные.</returns>
		public static byte[] Encrypt(this byte[] data, byte[] key, byte[] iv)
		{
			// Assigning the key below resets KeySize to its length, so a 32-byte key gives
			// AES-256. The IV must be 16 bytes to match the block.
			using (var aes = Aes.Create())
			{
				aes.KeySize = 128;
				aes.BlockSize = 128;
				// Zero padding rounds the output up to a multiple of 16; for example, 20 bytes
				// become 32. Decrypt keeps those trailing zero bytes.
				aes.Padding = PaddingMode.Zeros;
				aes.Key = key;
				aes.IV = iv;

				using (var cryptoTransform = aes.CreateEncryptor(aes.Key, aes.IV))
					return PerformCryptography(data, cryptoTransform);
			}
		}

		/// <summary>
		/// Расшифровать данные.
		/// </summary>
		/// <param name="data">Набор данных.</param>
		/// <param name="key">Ключ.</param>
		/// <param name="iv">Вектор инициализации.</param>
		/// <returns>Расшифрованные данные.</returns>
		public static byte[] Decrypt(this byte[] data, byte[] key, byte[] iv)
		{
			using (var aes = Aes.Create())
			{
				aes.KeySize = 128;
				aes.BlockSize = 128;
				// These settings must match Encrypt exactly.
				aes.Padding = PaddingMode.Zeros;
				aes.Key = key;
				aes.IV = iv;

				using (var cryptoTransform = aes.CreateDecryptor(aes.Key, aes.IV))
					return PerformCryptography(data, cryptoTransform);
			}
		}

		/// <summary>
		/// Засифровать или расшифровать данные.
		/// </summary>
		/// <param name="data">набор данных.</param>
		/// <param name="cryptoTransform">Зашифровать/расшифровать.</param>
		/// <returns>Данные в байт массиве.</returns>
		private static byte[] PerformCryptography(byte[] data, ICryptoTransform cryptoTransform)
		{
			using (var memoryStream = new MemoryStream())
			{
				using (var cryptoStream = new CryptoStream(memoryStream, cryptoTransform, CryptoStreamMode.Write))
				{
					cryptoStream.Write(data, 0, data.Length);
					// FlushFinalBlock writes the padded last block. Without it, ToArray would miss
					// the final block.
					cryptoStream.FlushFinalBlock();
					return memoryStream.ToArray();
				}
			}
		}

		/// <summary>
		/// Получить объект на основании данных.
		/// </summary>
		/// <typeparam name="T">Тип данных.</typeparam>
		/// <param name="data">Набор байт данных.</param>
		/// <returns>Данные.</returns>
		public static T GetData<T>(this byte[] data)
			where T : class
		{
			// Unlike SerializerService.GetData, any failure, including null, empty or malformed
			// input, returns null instead of throwing.
			try
			{
				if (data == null || data.Length == 0)
					throw new SerializationException("Не возможно преобразовать данные");

				var text = Encoding.UTF8.GetString(data);
				return JsonConvert.DeserializeObject<T>(text);
			}
			catch (Exception)
			{
				return default;
			}
		}
	}
}
