/*
 * Checks helper extensions of the plug-in and the SDK. They apply key/value diffs onto model
 * objects, flatten device data into Win32-style keys and read enum wire names. They also encrypt,
 * decrypt and deserialize bytes, and create directories and clear read-only flags in them. Each
 * test builds its own inputs and shares no state with the others. The directory tests work only
 * under new GUID-named folders in the temp path.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using Plugin.App.Models;
using Plugin.App.Models.MQModel;
using Serilog.Events;
using TerminalService.SDK.Enums;
using TerminalService.SDK.Extensions;
using TerminalService.SDK.Models.Devices;
using TerminalService.SDK.RabbitMQ.Extension;
using Xunit;

namespace Backend.Tests
{
    public class HelperTests
    {
        /// <summary>
        /// Boxes the value as object, so a test can pass strings, longs and bools the way a
        /// received payload carries them.
        /// </summary>
        private static KeyValuePair<string, object> Value(string key, object value) => new KeyValuePair<string, object>(key, value);

        [Fact]
        public void ApplyDiffValue_ByWin32NameOrName_IntoNullable_AndIgnoresWhatCannotConvert()
        {
            // "caption" is not the property's own name, so this passes only through the Win32 name
            // lookup, and here in lower case.
            Assert.Equal("Linux", new OperatingSystemData().ApplyDiffValue(Value("caption", "Linux")).OperatingSystem);
            // The string "true" is converted into the bool property.
            Assert.True(new Status().ApplyDiffValue(Value("IsActivated", "true")).IsActivated);

            // One call takes three entries: a long meant for an int property, a string that is no
            // number, and a bool.
            var config = new PluginConfiguration().ApplyDiffValue(new List<KeyValuePair<string, object>>
            {
                Value("MinutesToChangeStatus", 3L), Value("StepTimeTransferDelivery", "soon"), Value("IsDebug", true)
            });
            Assert.Equal(3, config.MinutesToChangeStatus);
            // "soon" cannot be converted, so the property keeps 15 and the entries around it are
            // still applied.
            Assert.Equal(15, config.StepTimeTransferDelivery);
            // The true passed for IsDebug is not applied; the assertion pins that the property
            // stays false.
            Assert.False(config.IsDebug);
        }

        [Fact]
        public void DeviceData_FlattensToWin32Keys()
        {
            var device = new DeviceInformation
            {
                Bios = new Bios { Name = "bios" },
                OperatingSystem = new OperatingSystemData { OperatingSystem = "Linux" },
            };

            // Only the parts that are set give keys, and in this order; the parts left null add
            // nothing.
            Assert.Equal(new[] { "Win32.BIOS.Name", "Win32.OperatingSystem.Caption" }, device.ToKeyValuePairs().Select(p => p.Key));
            // ToDictionary uses the same keys as ToKeyValuePairs.
            Assert.Equal("Linux", device.ToDictionary()["Win32.OperatingSystem.Caption"]);
        }

        [Fact]
        public void GetValue_IsTheWireName_OrEmptyWithoutOne()
        {
            Assert.Equal("notification_task", TaskMethod.NotificationTask.GetValue());
            // Error has no wire name, so GetValue yields the empty string rather than throwing.
            Assert.Equal(string.Empty, NotificationLevel.Error.GetValue());
        }

        [Fact]
        public void Bytes_EncryptDecryptAndRead()
        {
            // Key and IV are 16 bytes each (1..16 and 21..36), so the two never match.
            var key = Enumerable.Range(1, 16).Select(i => (byte)i).ToArray();
            var iv = Enumerable.Range(21, 16).Select(i => (byte)i).ToArray();
            var data = Encoding.UTF8.GetBytes("{\"Text\":\"secret\"}");

            var encrypted = data.Encrypt(key, iv);
            var decrypted = encrypted.Decrypt(key, iv);

            // Only the first data.Length bytes are compared, because the output arrays may be
            // longer than the input.
            Assert.NotEqual(data, encrypted.Take(data.Length));
            Assert.Equal(data, decrypted.Take(data.Length));
            Assert.Equal("secret", decrypted.GetData<BusMessage>().Text);
            // Bytes that are not JSON give null instead of throwing.
            Assert.Null(Encoding.UTF8.GetBytes("not json").GetData<BusMessage>());
        }

        [Fact]
        public void Directories_AreCreatedAndClearedOfReadOnly()
        {
            var root = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString());
            var nested = Path.Combine(root, "a", "b");
            // An empty path is rejected with ArgumentException before anything is created.
            Assert.Throws<ArgumentException>(() => DirectoryHelper.CreateDirectoryRecursively(string.Empty));

            // Creates root, "a" and "b" in a single call.
            DirectoryHelper.CreateDirectoryRecursively(nested);
            var file = Path.Combine(root, "a", "file.txt");
            File.WriteAllText(file, "x");
            File.SetAttributes(file, FileAttributes.ReadOnly);
            // The file lies one level below root, so the clearing has to recurse to reach it.
            DirectoryHelper.ClearReadOnlyDeep(new DirectoryInfo(root));

            Assert.True(Directory.Exists(nested));
            Assert.False(File.GetAttributes(file).HasFlag(FileAttributes.ReadOnly));
        }

        [Fact]
        public void FullAccessDirectory_IsCreated_AndTheAclFailureLogged()
        {
            var logs = new LogSink();
            var path = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString());

            // The directory is made even though setting full access fails here; that failure is
            // logged as an error carrying its exception, not thrown.
            DirectoryHelper.TryCreateDirectoryWithFullAccess(path, logs.CreateLogger());

            Assert.True(Directory.Exists(path));
            Assert.True(logs.Has(LogEventLevel.Error, e => e.Exception != null));
        }
    }
}
