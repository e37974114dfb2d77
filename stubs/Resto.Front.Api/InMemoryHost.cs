// Plain stand-in for the point-of-sale front program that hosts the plug-in (not rebuilt): it
// serves the data that whoever plays the host sets, raises the change events it is told to, and
// writes the plug-in's log to the console. Its sign-in accepts any PIN.
using System;
using System.Collections.Generic;
using System.Reactive.Subjects;
using Resto.Front.Api;
using Resto.Front.Api.Data.Brd;
using Resto.Front.Api.Data.Common;
using Resto.Front.Api.Data.Orders;
using Resto.Front.Api.Data.Organization;
using Resto.Front.Api.Data.Security;

namespace FrontHost
{
    public class DeliveryCancelCause : IDeliveryCancelCause
    {
        public Guid Id { get; set; }
        public string Name { get; set; }
    }

    public class DeliveryOrder : IDeliveryOrder
    {
        public Guid Id { get; set; }
    }

    public class Credentials : ICredentials
    {
        public string Pin { get; set; }
    }

    public class InMemoryHost : IOperationService, INotificationService, IPluginIntegrationService, ILog
    {
        private readonly Subject<EntityChangedEventArgs<IDeliveryCancelCause>> _causeChanged =
            new Subject<EntityChangedEventArgs<IDeliveryCancelCause>>();
        private readonly Subject<EntityChangedEventArgs<IDeliveryOrder>> _orderChanged =
            new Subject<EntityChangedEventArgs<IDeliveryOrder>>();

        public List<IDeliveryCancelCause> CancelCauses { get; } = new List<IDeliveryCancelCause>();
        public DeliverySettings DeliverySettings { get; set; } = new DeliverySettings();
        public Restaurant Restaurant { get; set; } = new Restaurant();
        public Terminal Terminal { get; set; } = new Terminal();
        public TerminalsGroup TerminalsGroup { get; set; } = new TerminalsGroup();
        public TerminalSettings TerminalSettings { get; set; } = new TerminalSettings();
        public User User { get; set; } = new User();
        public string ApplicationVersion { get; set; }
        public string ConfigsDirectoryPath { get; set; }
        public string DataStorageDirectoryPath { get; set; }

        /// <summary>
        /// Fills the host's context, as the host does before it creates the plug-in.
        /// </summary>
        public void FillPluginContext()
        {
            PluginContext.Log = this;
            PluginContext.Operations = this;
            PluginContext.Notifications = this;
            PluginContext.Integration = this;
        }

        public void RaiseDeliveryCancelCauseChanged(EntityEventType eventType, IDeliveryCancelCause cause)
            => _causeChanged.OnNext(new EntityChangedEventArgs<IDeliveryCancelCause>(eventType, cause));

        public void RaiseDeliveryOrderChanged(EntityEventType eventType, IDeliveryOrder order)
            => _orderChanged.OnNext(new EntityChangedEventArgs<IDeliveryOrder>(eventType, order));

        public ICredentials AuthenticateByPin(string pin) => new Credentials { Pin = pin };
        public IEnumerable<IDeliveryCancelCause> GetDeliveryCancelCauses() => CancelCauses.ToArray();
        public DeliverySettings GetHostDeliverySettings() => DeliverySettings;
        public Restaurant GetHostRestaurant() => Restaurant;
        public Terminal GetHostTerminal() => Terminal;
        public TerminalsGroup GetHostTerminalsGroup() => TerminalsGroup;
        public TerminalSettings GetHostTerminalSettings() => TerminalSettings;
        /// <summary>
        /// This stub ignores the credentials and always returns the User property, whereas the host
        /// returns the user that the given credentials belong to.
        /// </summary>
        public User GetUser(ICredentials credentials) => User;

        public IObservable<EntityChangedEventArgs<IDeliveryCancelCause>> DeliveryCancelCauseChanged => _causeChanged;
        public IObservable<EntityChangedEventArgs<IDeliveryOrder>> DeliveryOrderChanged => _orderChanged;

        public string GetApplicationVersion() => ApplicationVersion;
        public string GetConfigsDirectoryPath() => ConfigsDirectoryPath;
        public string GetDataStorageDirectoryPath() => DataStorageDirectoryPath;

        public void Info(string message) => Write("INFO", message);
        public void Warn(string message) => Write("WARN", message);
        public void Error(string message, Exception exception) => Write("ERROR", $"{message} {exception}");

        private static void Write(string level, string message) => Console.WriteLine($"[host {level}] {message}");
    }
}
