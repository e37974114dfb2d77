using Serilog;
using System;
using System.IO;
using System.Linq;
using System.Security.AccessControl;
using System.Security.Principal;

namespace TerminalService.SDK.Extensions
{
    /// <summary>
    /// Helpers that prepare local folders by clearing read-only flags and granting open access
    /// rights.
    /// </summary>
    public static class DirectoryHelper
    {
        /// <summary>
        /// Clears attributes on the directory, its own files, and its immediate subdirectories and
        /// their files only; anything two or more levels down is left untouched.
        /// </summary>
        public static void ClearReadOnlyDeep(DirectoryInfo parentDirectory)
        {
            ClearReadOnly(parentDirectory);
            parentDirectory.GetDirectories().ToList().ForEach(i =>
            {
                ClearReadOnly(i);
            });
        }

        /// <summary>
        /// Replaces the attributes of the directory and each file directly in it with Normal, which
        /// also drops Hidden, System and Archive flags, not just ReadOnly.
        /// </summary>
        private static void ClearReadOnly(DirectoryInfo parentDirectory)
        {
            parentDirectory.Attributes = FileAttributes.Normal;
            parentDirectory.GetFiles().ToList().ForEach(i =>
            {
                i.Attributes = FileAttributes.Normal;
            });
        }

        /// <summary>
        /// Creates all directories and subdirectories in the specified path unless they already exist.
        /// </summary>
        /// <param name="path">The directory path to create.</param>
        /// <exception cref="ArgumentException">Thrown when path is null or empty.</exception>
        public static void CreateDirectoryRecursively(string path)
        {
            // Rejects null and empty paths before any file system call is made.
            if (String.IsNullOrEmpty(path))
            {
                throw new ArgumentException("Path cannot be null or empty.", "path");
            }

            // If the directory already exists, no action is needed.
            if (Directory.Exists(path))
            {
                return;
            }

            // Recursively create the parent directory if it doesn't exist.
            string parentDirectory = Path.GetDirectoryName(path);
            // Recursion stops at the root, where GetDirectoryName returns null, or at a relative
            // path with no parent part.
            if (!String.IsNullOrEmpty(parentDirectory))
            {
                CreateDirectoryRecursively(parentDirectory);
            }

            // Create the directory at the current level.
            Directory.CreateDirectory(path);
        }

        /// <summary>
        /// Tries to create a directory at the specified path and sets full access rights.
        /// </summary>
        /// <param name="directoryPath">The directory path to create.</param>
        public static void TryCreateDirectoryWithFullAccess(string directoryPath, ILogger logger)
        {
            // Every failure here, including a denied access change, is logged and swallowed, so
            // callers cannot tell whether the folder got its rights.
            try
            {
                if (!Directory.Exists(directoryPath))
                {
                    Directory.CreateDirectory(directoryPath);
                }

                // Rights are set before read-only flags are cleared, so clearing the flags can
                // rely on the new rule.
                SetFullAccessRights(directoryPath);
                RemoveReadOnlyAttribute(directoryPath);
            }
            catch (Exception ex)
            {
                // The exception message doubles as the log template, so braces in it are read as
                // template placeholders.
                logger.Error(ex, ex.Message);
            }
        }

        /// <summary>
        /// Sets full access rights for the specified directory.
        /// </summary>
        /// <param name="directoryPath">The directory path for which to set full access rights.</param>
        private static void SetFullAccessRights(string directoryPath)
        {
            // Explicit and inherited rules are both examined, with identities translated to
            // account names.
            DirectorySecurity permissions = Directory.GetAccessControl(directoryPath);

            // Check if the required permission rule already exists
            bool accessRuleExists = false;
            AuthorizationRuleCollection existingRules = permissions.GetAccessRules(true, true, typeof(NTAccount));
            foreach (FileSystemAccessRule rule in existingRules)
            {
                // The match is on the literal account name "Everyone"; on a system where that
                // group has a localized name the check fails and a duplicate rule may be added.
                if (rule.AccessControlType == AccessControlType.Allow &&
                    rule.FileSystemRights.HasFlag(FileSystemRights.FullControl) &&
                    rule.IdentityReference.Value == "Everyone")
                {
                    accessRuleExists = true;
                    break;
                }
            }

            if (!accessRuleExists)
            {
                // Add new access rule
                permissions.AddAccessRule(new FileSystemAccessRule(new SecurityIdentifier(WellKnownSidType.WorldSid, null),
                    FileSystemRights.FullControl,
                    InheritanceFlags.ContainerInherit | InheritanceFlags.ObjectInherit,
                    PropagationFlags.None,
                    AccessControlType.Allow));

                // Written back only when a new rule was added, so repeated calls leave the
                // security descriptor as it is.
                Directory.SetAccessControl(directoryPath, permissions);
            }
        }

        /// <summary>
        /// Removes the read-only attribute from the specified directory and its contents.
        /// </summary>
        /// <param name="directoryPath">The directory path from which to remove the read-only attribute.</param>
        private static void RemoveReadOnlyAttribute(string directoryPath)
        {
            // Unlike ClearReadOnlyDeep, this walks the whole tree and changes only the ReadOnly
            // bit, leaving other attributes in place.
            DirectoryInfo directoryInfo = new DirectoryInfo(directoryPath);

            // Remove the read-only attribute from the directory itself
            RemoveAttribute(directoryInfo);

            // Remove the read-only attribute from all files in the directory
            foreach (FileInfo file in directoryInfo.GetFiles("*", SearchOption.AllDirectories))
            {
                RemoveAttribute(file);
            }

            // Remove the read-only attribute from all subdirectories and their contents
            foreach (DirectoryInfo subdirectory in directoryInfo.GetDirectories("*", SearchOption.AllDirectories))
            {
                RemoveAttribute(subdirectory);
            }
        }

        /// <summary>
        /// Removes the read-only attribute from the specified file system entry if it exists.
        /// </summary>
        /// <param name="fileSystemInfo">The file system entry (file or directory) from which to remove the read-only attribute.</param>
        private static void RemoveAttribute(FileSystemInfo fileSystemInfo)
        {
            // The attribute is written only when the bit is set, which avoids needless writes.
            if ((fileSystemInfo.Attributes & FileAttributes.ReadOnly) == FileAttributes.ReadOnly)
            {
                fileSystemInfo.Attributes &= ~FileAttributes.ReadOnly;
            }
        }
    }
}
