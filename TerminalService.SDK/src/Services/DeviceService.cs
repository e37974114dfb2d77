/*
 * GetAllDeviceInformation asks GetDeviceInformation for six model types in turn, and each call
 * wraps ReadWmi so that a failure is logged and nulls only that part. ReadWmi maps a type to a WMI
 * class and copies the first instance's values into the type's string properties. Separately, an
 * admin check and a MAC lookup each turn failures into false or null. TryGetDeviceGuid reads or
 * creates a JSON file through IFileSystemService, so the id survives restarts.
 */
using System;
using System.IO;
using System.Linq;
using System.Management;
using System.Net.NetworkInformation;
using System.Security.Principal;
using Newtonsoft.Json;
using Serilog;
using TerminalService.SDK.Extensions;
using TerminalService.SDK.Interfaces;
using TerminalService.SDK.Models;
using TerminalService.SDK.Models.Devices;

namespace TerminalService.SDK.Services
{
    /// <summary>
    /// Reads the device's data from WMI (Windows only: elsewhere each part is null) and keeps one
    /// device id per machine in a file.
    /// </summary>
    internal class DeviceService : IDeviceService
    {
        /// <summary>
        /// Computed once per process and placed under CommonApplicationData, so every account on
        /// the machine shares the same file.
        /// </summary>
        private static readonly string DeviceContextPath = Path.Combine(
            Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData),
            "TerminalService", "device.json");

        private readonly ILogger _logger;
        private readonly IFileSystemService _fileSystemService;

        public DeviceService(ILogger logger, IFileSystemService fileSystemService)
        {
            _logger = logger;
            _fileSystemService = fileSystemService;
        }

        /// <summary>
        /// The returned object is always created, even when all six parts come back null.
        /// </summary>
        public DeviceInformation? GetAllDeviceInformation()
        {
            return new DeviceInformation
            {
                Processor = GetDeviceInformation<Processor>(),
                SystemEnclosure = GetDeviceInformation<SystemEnclosure>(),
                DiskDrive = GetDeviceInformation<DiskDrive>(),
                Bios = GetDeviceInformation<Bios>(),
                ComputerSystem = GetDeviceInformation<ComputerSystem>(),
                OperatingSystem = GetDeviceInformation<OperatingSystemData>(),
            };
        }

        public TEntity? GetDeviceInformation<TEntity>() where TEntity : BaseDeviceData
        {
            try
            {
                return ReadWmi<TEntity>();
            }
            catch (Exception e)
            {
                // Only the message is logged, and the exception is swallowed so that one
                // unreadable WMI class doesn't stop the other parts.
                _logger?.Warning("[{Service}] {Type} is not readable: {ExMessage}", nameof(DeviceService),
                    typeof(TEntity).Name, e.Message);
                return null;
            }
        }

        /// <summary>
        /// The first instance of Win32_{type's Win32Value}, each property read by its Win32Value or name.
        /// </summary>
        private static TEntity? ReadWmi<TEntity>() where TEntity : BaseDeviceData
        {
            // The class name comes from the type's Win32Value or, lacking one, its name; for
            // example, a type named Processor with no Win32Value queries SELECT * FROM
            // Win32_Processor.
            using (var searcher = new ManagementObjectSearcher($"SELECT * FROM Win32_{typeof(TEntity).GetAttrValueOrName()}"))
            {
                // Only the first instance is kept, so a machine with two disks reports one disk,
                // and a class with no instances gives null.
                var item = searcher.Get().Cast<ManagementBaseObject>().FirstOrDefault();
                if (item == null)
                    return null;

                // Needs a public parameterless constructor, and every public property must accept
                // a string. A property name the WMI object lacks makes the indexer throw, which
                // nulls the whole part in GetDeviceInformation; a WMI null stays null.
                var entity = Activator.CreateInstance<TEntity>();
                foreach (var property in typeof(TEntity).GetProperties())
                    property.SetValue(entity, item[property.GetAttrValueOrName()]?.ToString());
                return entity;
            }
        }

        public bool CheckAccessToProcess()
        {
            try
            {
                // Any failure, such as no Windows identity being available, counts as not an
                // administrator.
                return new WindowsPrincipal(WindowsIdentity.GetCurrent()).IsInRole(WindowsBuiltInRole.Administrator);
            }
            catch (Exception)
            {
                return false;
            }
        }

        public string TryGetMacAddress()
        {
            try
            {
                // Interfaces are taken in system order, and the first address that is non-empty
                // and not all zeros wins; for example, 000000000000 is skipped. Null is returned
                // when none qualifies.
                return NetworkInterface.GetAllNetworkInterfaces()
                    .Select(item => item.GetPhysicalAddress().ToString())
                    .FirstOrDefault(address => !string.IsNullOrEmpty(address) && address.Any(c => c != '0'));
            }
            catch (Exception e)
            {
                _logger?.Warning("[{Service}] MAC address is not readable: {ExMessage}", nameof(DeviceService), e.Message);
                return null;
            }
        }

        public Guid TryGetDeviceGuid()
        {
            try
            {
                // The StreamReader's using block disposes the stream that GetFileStream opened.
                if (_fileSystemService.FileExists(DeviceContextPath))
                {
                    _fileSystemService.GetFileStream(DeviceContextPath, out var stream);
                    using (var reader = new StreamReader(stream))
                    {
                        var saved = JsonConvert.DeserializeObject<DeviceContext>(reader.ReadToEnd());
                        // A JSON null or an empty id falls through and is replaced by a fresh id
                        // below. Invalid JSON throws instead and lands in the catch, which returns
                        // Guid.Empty and leaves the file as it was.
                        if (saved != null && saved.DeviceId != Guid.Empty)
                            return saved.DeviceId;
                    }
                }

                var context = new DeviceContext { DeviceId = Guid.NewGuid() };
                // The folder is created first, because writing into a missing folder would fail.
                _fileSystemService.CreateDirectory(Path.GetDirectoryName(DeviceContextPath));
                _fileSystemService.SaveFile(DeviceContextPath, JsonConvert.SerializeObject(context));
                return context.DeviceId;
            }
            catch (Exception e)
            {
                _logger?.Error(e, "[{Service}] device id is not available: {ExMessage}", nameof(DeviceService), e.Message);
                // On any failure callers get Guid.Empty, the same value a saved file treats as
                // having no id.
                return Guid.Empty;
            }
        }
    }
}
