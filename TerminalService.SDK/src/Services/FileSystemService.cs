/*
 * Maps each IFileSystemService member one-to-one onto System.IO, so services such as DeviceService
 * work with files only through the interface. Only WriteFile turns failures into a result (false);
 * every other member lets System.IO exceptions reach the caller.
 */
using System;
using System.IO;
using TerminalService.SDK.Interfaces;

namespace TerminalService.SDK.Services
{
    /// <summary>
    /// <see cref="IFileSystemService"/> over the local file system.
    /// </summary>
    internal class FileSystemService : IFileSystemService
    {
        public bool WriteFile(string filePath, byte[] data)
        {
            try
            {
                File.WriteAllBytes(filePath, data);
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// Returns the first min(byteCount, file length) bytes; for example, byteCount 100 on a
        /// 40-byte file gives 40 bytes. It loops because Stream.Read may return fewer bytes than
        /// asked, and a negative byteCount throws when the buffer is made.
        /// </summary>
        public byte[] ReadByteArray(string filePath, int byteCount)
        {
            using (var stream = File.OpenRead(filePath))
            {
                var buffer = new byte[Math.Min(byteCount, stream.Length)];
                var read = 0;
                while (read < buffer.Length)
                    read += stream.Read(buffer, read, buffer.Length - read);
                return buffer;
            }
        }

        public void SaveFile(string filename, string content) => File.WriteAllText(filename, content);

        /// <summary>
        /// The caller owns the opened stream and must dispose it.
        /// </summary>
        public void GetFileStream(string path, out Stream stream) => stream = File.OpenRead(path);

        public bool DirectoryExists(string path) => Directory.Exists(path);

        public bool FileExists(string path) => File.Exists(path);

        public void CreateDirectory(string path) => Directory.CreateDirectory(path);

        /// <summary>
        /// The FileStream is disposed at once so the file isn't left open; an existing file is
        /// truncated to zero length.
        /// </summary>
        public void CreateFile(string path) => File.Create(path).Dispose();

        public void DeleteFile(string path) => File.Delete(path);

        /// <summary>
        /// Recursive: everything under the path is deleted with it.
        /// </summary>
        public void DeleteDirectory(string path) => Directory.Delete(path, true);

        public string[] GetFiles(string path, string searchPattern) => Directory.GetFiles(path, searchPattern);

        public string[] GetFiles(string path, string searchPattern, SearchOption searchOption)
            => Directory.GetFiles(path, searchPattern, searchOption);

        public string[] GetDirectories(string path, string searchPattern) => Directory.GetDirectories(path, searchPattern);

        public string[] GetDirectories(string path, string searchPattern, SearchOption searchOption)
            => Directory.GetDirectories(path, searchPattern, searchOption);

        /// <summary>
        /// Returns false and changes nothing when the file wasn't read-only. Otherwise it clears
        /// only the ReadOnly bit, keeps the other attributes and returns true.
        /// </summary>
        public bool DisableReadOnlyFlag(string path)
        {
            var attributes = File.GetAttributes(path);
            if ((attributes & FileAttributes.ReadOnly) != FileAttributes.ReadOnly)
                return false;

            File.SetAttributes(path, attributes & ~FileAttributes.ReadOnly);
            return true;
        }
    }
}
