/*
 * Lists the RabbitMQ exchange kinds; each EnumMember string is the lowercase name that GetValue
 * returns, for example "fanout".
 */
using System.Runtime.Serialization;

namespace TerminalService.SDK.RabbitMQ.Enums
{
    public enum ExchangeType
    {
        [EnumMember(Value = "topic")]
        topic = 0,

        [EnumMember(Value = "fanout")]
        fanout = 1,

        [EnumMember(Value = "direct")]
        direct = 2,

        [EnumMember(Value = "headers")]
        headers = 3
    }
}
