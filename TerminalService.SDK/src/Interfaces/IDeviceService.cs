using System;
using TerminalService.SDK.Models.Devices;

namespace TerminalService.SDK.Interfaces
{
    /// <summary>
    /// Service that shows information about terminal device where this component is running
    /// </summary>
    public interface IDeviceService
    {
        /// <summary>
        /// Gets the device information.
        /// </summary>
        /// <returns>Device Information that contains main data about terminal.</returns>
        DeviceInformation? GetAllDeviceInformation();
        /// <summary>
        /// Gets the device information.
        /// </summary>
        /// <typeparam name="TEntity">The type of the entity we are want to retrieve data.</typeparam>
        /// <returns>Device Information.</returns>
        TEntity? GetDeviceInformation<TEntity>() where TEntity: BaseDeviceData;

        /// <summary>
        /// Checks the access to process.
        /// </summary>
        /// <returns>Determines whether current process has administrative rights.</returns>
        bool CheckAccessToProcess();

        /// <summary>
        /// Gets the first net interface mac address.
        /// </summary>
        /// <returns>Physical Address of a network interface.</returns>
        string TryGetMacAddress();

        /// <summary>
        /// Gets Device GUID.
        /// </summary>
        /// <returns>Device GUID.</returns>
        Guid TryGetDeviceGuid();
    }
}
