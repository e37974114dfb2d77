// Stand-in for the point-of-sale front program's plug-in API (namespace Resto.Front.Api), which no
// registry serves: only the types and members that the plug-in calls. The host program itself is
// not rebuilt; InMemoryHost.cs plays its part. The host's licence check is not reproduced.
using System;
using System.Collections.Generic;
using System.Globalization;
using Resto.Front.Api.Data.Brd;
using Resto.Front.Api.Data.Common;
using Resto.Front.Api.Data.Orders;
using Resto.Front.Api.Data.Organization;
using Resto.Front.Api.Data.Security;

namespace Resto.Front.Api
{
    /// <summary>
    /// What the host creates and disposes.
    /// </summary>
    public interface IFrontPlugin : IDisposable
    {
    }

    public interface ILog
    {
        void Info(string message);
        void Warn(string message);
        void Error(string message, Exception exception);
    }

    /// <summary>
    /// The host's services, filled by the host before it creates the plug-in.
    /// </summary>
    public static class PluginContext
    {
        public static ILog Log { get; set; }
        public static IOperationService Operations { get; set; }
        public static INotificationService Notifications { get; set; }
        public static IPluginIntegrationService Integration { get; set; }
    }

    public interface IOperationService
    {
        ICredentials AuthenticateByPin(string pin);
        IEnumerable<IDeliveryCancelCause> GetDeliveryCancelCauses();
        DeliverySettings GetHostDeliverySettings();
        Restaurant GetHostRestaurant();
        Terminal GetHostTerminal();
        TerminalsGroup GetHostTerminalsGroup();
        TerminalSettings GetHostTerminalSettings();
        User GetUser(ICredentials credentials);
    }

    public interface INotificationService
    {
        IObservable<EntityChangedEventArgs<IDeliveryCancelCause>> DeliveryCancelCauseChanged { get; }
        IObservable<EntityChangedEventArgs<IDeliveryOrder>> DeliveryOrderChanged { get; }
    }

    public interface IPluginIntegrationService
    {
        string GetApplicationVersion();
        string GetConfigsDirectoryPath();
        string GetDataStorageDirectoryPath();
    }
}

namespace Resto.Front.Api.Attributes
{
    /// <summary>
    /// The licence module the host checks before it loads the plug-in.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class)]
    public class PluginLicenseModuleIdAttribute : Attribute
    {
        public PluginLicenseModuleIdAttribute(int moduleId) => ModuleId = moduleId;

        public int ModuleId { get; }
    }
}

namespace Resto.Front.Api.Data.Common
{
    public enum EntityEventType
    {
        Created,
        Updated,
        Removed
    }

    public class EntityChangedEventArgs<T> : EventArgs
    {
        public EntityChangedEventArgs(EntityEventType eventType, T entity)
        {
            EventType = eventType;
            Entity = entity;
        }

        public EntityEventType EventType { get; }
        public T Entity { get; }
    }
}

namespace Resto.Front.Api.Data.Brd
{
    public interface IDeliveryCancelCause
    {
        Guid Id { get; }
        string Name { get; }
    }
}

namespace Resto.Front.Api.Data.Orders
{
    public interface IDeliveryOrder
    {
        Guid Id { get; }
    }
}

namespace Resto.Front.Api.Data.Security
{
    public interface ICredentials
    {
    }

    public class User
    {
        public Guid Id { get; set; }
        public string Name { get; set; }
    }
}

namespace Resto.Front.Api.Data.Organization
{
    public class Restaurant
    {
        public Guid? DepartmentId { get; set; }
        public string Name { get; set; }
        public string CompanyName { get; set; }
        public string Address { get; set; }
        public string LegalName { get; set; }
        public string LegalAddress { get; set; }
    }

    public class Terminal
    {
        public Guid Id { get; set; }
        public string Name { get; set; }
    }

    public class TerminalsGroup
    {
        public Guid Id { get; set; }
        public string Name { get; set; }
    }

    public class TerminalSettings
    {
        public CultureInfo Culture { get; set; }
        public CultureInfo UICulture { get; set; }
        public bool IsMainTerminal { get; set; }
    }

    public class DeliverySettings
    {
        public TimeSpan DefaultDeliveryDuration { get; set; }
        public TimeSpan DefaultSelfServiceDeliveryDuration { get; set; }
    }
}
