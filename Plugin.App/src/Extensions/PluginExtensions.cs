using System;
using Plugin.App.Models.MQModel;
using Plugin.App.Services;
using Resto.Front.Api;
using MqPlugin = Plugin.App.Models.MQModel.Plugin;

namespace Plugin.App.Extensions
{
    public static class PluginExtensions
    {
        /// <summary>
        /// A notification's time as shown; a notification without one was made now.
        /// </summary>
        public static string ConvertDateToString(this DateTimeOffset? date)
        {
            return (date ?? DateTimeOffset.Now).LocalDateTime.ToString("dd.MM.yyyy HH:mm");
        }

        /// <summary>
        /// This terminal as the message queue knows it: the host's terminal and restaurant, and
        /// this plug-in.
        /// </summary>
        public static Terminal GetMqTerminal(this IOperationService operationService)
        {
            var terminal = operationService.GetHostTerminal();
            var restaurant = operationService.GetHostRestaurant();
            return new Terminal
            {
                Id = terminal.Id,
                Name = terminal.Name,
                Organization = new Organization
                {
                    Id = restaurant.DepartmentId ?? Guid.Empty,
                    Name = restaurant.Name,
                    LegalName = restaurant.LegalName,
                    Address = restaurant.Address,
                    LegalAddress = restaurant.LegalAddress,
                },
                Plugin = new MqPlugin
                {
                    Id = Guid.Parse(GeneralConstantsService.PluginId),
                    Name = GeneralConstantsService.PluginName,
                    Version = GeneralConstantsService.Version,
                },
            };
        }
    }
}
