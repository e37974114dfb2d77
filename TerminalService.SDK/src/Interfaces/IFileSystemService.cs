/*
 * Declares file system operations by path behind an interface, so that callers depend on it rather
 * than on one implementation. WriteFile and DisableReadOnlyFlag report their outcome as a bool.
 * GetFileStream hands its stream back through an out parameter.
 */
using System.IO;

namespace TerminalService.SDK.Interfaces
{
    /// <summary>
    /// Abstract file system interface for abstract implementations
    /// </summary>
    public interface IFileSystemService
    {
        bool WriteFile(string filePath, byte[] data);

        byte[] ReadByteArray(string filePath, int byteCount);

        void SaveFile(string filename, string content);

        void GetFileStream(string path, out Stream stream);

        bool DirectoryExists(string path);

        bool FileExists(string path);

        void CreateDirectory(string path);

        void CreateFile(string path);

        void DeleteFile(string path);

        void DeleteDirectory(string path);

        string[] GetFiles(string path, string searchPattern);

        /// <summary>
        /// The overloads without a SearchOption leave the search depth to the implementation.
        /// </summary>
        string[] GetFiles(string path, string searchPattern, SearchOption searchOption);

        string[] GetDirectories(string path, string searchPattern);

        string[] GetDirectories(string path, string searchPattern, SearchOption searchOption);

        bool DisableReadOnlyFlag(string path);
    }
}
