using Newtonsoft.Json;
using System.Collections.Generic;

namespace TerminalService.SDK.Models.Terminals
{
	/// <summary>
	/// Тело запроса на подключение клиент.
	/// </summary>
	public class ConnectBody
	{
		/// <summary>
		/// A list of pairs, so duplicate keys are kept. Each pair is serialized with Key and Value
		/// fields.
		/// </summary>
		[JsonProperty("attributes")]
		public List<KeyValuePair<string, string>> Attributes { get; set; }
	}
}
