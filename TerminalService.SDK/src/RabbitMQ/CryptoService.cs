/*
 * Encrypts and decrypts message bodies with a symmetric cipher chosen by the configured
 * CryptoType, and only AES has handlers. Key and IV are read once from Base64 strings in
 * CryptoProperty. The public Encrypt and Decrypt look up the handler for the configured type, run
 * it, and log any failure before rethrowing it. Both AES handlers send the data through
 * PerformCryptography, which streams it through an encryptor or decryptor into memory.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Security.Cryptography;
using MessageBusClient;
using Serilog;
using TerminalService.SDK.RabbitMQ.Enums;
using TerminalService.SDK.RabbitMQ.Extension;

namespace TerminalService.SDK.RabbitMQ
{
    internal class CryptoService : ICryptoService
    {
        private delegate byte[] EncryptHandler(object data);
        private delegate byte[] DecryptHandler(byte[] data);

        private readonly ILogger _logger;
        private readonly CryptoType _cryptoType;
        private readonly Dictionary<CryptoType, EncryptHandler> _encryptHandlers;
        private readonly Dictionary<CryptoType, DecryptHandler> _decryptHandlers;

        private byte[] Key { get; }
        private byte[] Iv { get; }

        public CryptoService(IConfigurationService configuration, ILogger logger)
        {
            _logger = logger;
            // With no CryptoProperty the type defaults to Aes; a Key or Iv that is not valid
            // Base64 makes the constructor throw FormatException.
            _cryptoType = configuration.CryptoProperty?.Type ?? CryptoType.Aes;
            Key = Convert.FromBase64String(configuration.CryptoProperty?.Key ?? string.Empty);
            Iv = Convert.FromBase64String(configuration.CryptoProperty?.Iv ?? string.Empty);

            _encryptHandlers = new Dictionary<CryptoType, EncryptHandler>
            {
                [CryptoType.Aes] = EncryptAes,
            };

            _decryptHandlers = new Dictionary<CryptoType, DecryptHandler>
            {
                [CryptoType.Aes] = DecryptAes,
            };
        }

        private byte[] DecryptAes(byte[] data)
        {
            using (var aes = Aes.Create())
            {
                aes.KeySize = 128;
                aes.BlockSize = 128;
                // Zero padding fills the last block with zero bytes, and decryption leaves them in
                // place: a 20-byte message encrypts to 32 bytes and decrypts back to those 32
                // bytes, the last 12 of them zero.
                aes.Padding = PaddingMode.Zeros;

                // Assigning Key resets KeySize to the key's own length, so a 16, 24 or 32 byte key
                // selects AES-128, 192 or 256; the IV must be 16 bytes to match the block size.
                aes.Key = Key;
                aes.IV = Iv;

                using (var decryptor = aes.CreateDecryptor(aes.Key, aes.IV))
                {
                    return PerformCryptography(data, decryptor);
                }
            }
        }

        private byte[] EncryptAes(object data)
        {
            // Only a byte array is accepted here; Encrypt converts its input with ToBytes before
            // calling this handler.
            if (data is byte[] bytesData)
            {
                using (var aes = Aes.Create())
                {
                    aes.KeySize = 128;
                    aes.BlockSize = 128;
                    aes.Padding = PaddingMode.Zeros;

                    aes.Key = Key;
                    aes.IV = Iv;

                    using (var encryptor = aes.CreateEncryptor(aes.Key, aes.IV))
                    {
                        return PerformCryptography(bytesData, encryptor);
                    }
                }
            }

            throw new ArgumentException("object Data in not byte[]", nameof(data));
        }

        public byte[] Encrypt<T>(T data)
        {
            try
            {
                if (!_encryptHandlers.ContainsKey(_cryptoType))
                {
                    throw new ArgumentNullException("Not found crypto type - " + _cryptoType);
                }

                var bytesData = data.ToBytes()!;

                var encrypt = _encryptHandlers[_cryptoType];

                return encrypt(bytesData);
            }
            catch (Exception e)
            {
                _logger?.Error(e, e.Message);
                throw;
            }
        }

        public byte[] Decrypt<T>(byte[] data)
        {
            try
            {
                if (!_decryptHandlers.ContainsKey(_cryptoType))
                {
                    throw new ArgumentNullException("Not found crypto type - " + _cryptoType);
                }

                var decrypt = _decryptHandlers[_cryptoType];

                return decrypt(data);
            }
            catch (Exception e)
            {
                _logger?.Error(e, e.Message);
                throw;
            }
        }

        private byte[] PerformCryptography(byte[] data, ICryptoTransform cryptoTransform)
        {
            using (var memoryStream = new MemoryStream())
            using (CryptoStream cryptoStream
                = new CryptoStream(memoryStream, cryptoTransform, CryptoStreamMode.Write))
            {
                cryptoStream.Write(data, 0, data.Length);
                // FlushFinalBlock writes the padded last block, so reading memoryStream before
                // this call would miss that final block.
                cryptoStream.FlushFinalBlock();

                return memoryStream.ToArray();
            }
        }
    }
}
