/*
 * Turns message bodies into bytes and back. When the configuration's UseCryptoMessage is set, it
 * goes through the crypto service; otherwise bodies are UTF-8 JSON. On that encrypted path,
 * Serialize hands the whole object to the crypto service, and Deserialize decrypts before parsing.
 */
using MessageBusClient;
using Newtonsoft.Json;
using Serilog;
using System;
using System.Runtime.Serialization;
using System.Text;

namespace TerminalService.SDK.RabbitMQ
{
	internal class SerializerService : ISerializerService
	{
		private readonly ILogger _logger;
		private readonly ICryptoService _cryptoService;
		private readonly IConfigurationService _configuration;

		public SerializerService(ILogger logger, ICryptoService cryptoService, IConfigurationService configuration)
		{
			_logger = logger;
			_cryptoService = cryptoService;
			_configuration = configuration;
		}

		/// <inheritdoc/>
		public T Deserialize<T>(byte[] data)
		{
			if (_configuration.UseCryptoMessage)
				return GetData<T>(_cryptoService.Decrypt<T>(data));

			return GetData<T>(data);
		}

		/// <inheritdoc/>
		public byte[] Serialize<T>(T data)
		{
			if (_configuration.UseCryptoMessage)
				return _cryptoService.Encrypt(data);

			var json = JsonConvert.SerializeObject(data);
			return Encoding.UTF8.GetBytes(json);
		}

		/// <inheritdoc />
		public T GetData<T>(byte[] data)
		{
			// Null or empty input and parse failures are logged and then rethrown, unlike
			// ByteExtension.GetData, which returns default.
			try
			{
				if (data == null || data.Length == 0)
					throw new SerializationException("Не возможно преобразовать данные");

				var text = Encoding.UTF8.GetString(data);
				// A string target gets the raw text without parsing, so a plain text body needs no
				// JSON quotes.
				if (typeof(T) == typeof(string))
					return (T)(object)text;

				return JsonConvert.DeserializeObject<T>(text);
			}
			catch (Exception ex)
			{
				_logger.Error(ex, ex.Message);
				throw;
			}
		}
	}
}
