/*
 * Encrypts a typed value to bytes and decrypts bytes for a type.
 */
namespace MessageBusClient
{
    public interface ICryptoService
    {
        byte[] Encrypt<T>(T data);
        byte[] Decrypt<T>(byte[] data);
    }
}
