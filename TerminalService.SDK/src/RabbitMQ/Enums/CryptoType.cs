/*
 * Lists message encryption algorithms; Aes is its only member.
 */
namespace TerminalService.SDK.RabbitMQ.Enums
{
    public enum CryptoType
    {
        Aes
    }
}
