/*
 * Copies loosely typed key-value settings onto an object's properties by reflection, and flattens
 * device information into string attributes. The ApplyDiffValue overloads compare each key,
 * ignoring case, with each property's GetAttrValueOrName and convert the value to that property's
 * type. The device methods walk DeviceInformation's properties and expand each BaseDeviceData one
 * into keys built from AttrKeyTemplate.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TerminalService.SDK.Models.Devices;

namespace TerminalService.SDK.Extensions
{
    public static class ObjectExtension
    {
        /// <summary>
        /// Always returns the config it was given; an unmatched key, a failed conversion or a
        /// failing setter leaves the property unchanged.
        /// </summary>
        public static TConf ApplyDiffValue<TConf>(this TConf config, KeyValuePair<string, object> newValue)
        {
            try
            {
                // The first property whose resolved name equals the key, ignoring case, is used.
                System.Reflection.PropertyInfo matchedProperty = config.GetType().GetProperties().FirstOrDefault(entity => entity.GetAttrValueOrName().ToLower().Equals(newValue.Key.ToLower()));
                if (matchedProperty != null)
                {
                    // Unwraps Nullable<T>, so a value of "5" for an int? property converts with
                    // ChangeType to the int 5.
                    Type t = Nullable.GetUnderlyingType(matchedProperty.PropertyType) ?? matchedProperty.PropertyType;
                    matchedProperty.SetValue(config, Convert.ChangeType(newValue.Value, t), null);
                }

                return config;
            }
            catch
            {
                return config;
            }
        }

        /// <summary>
        /// Applies pairs in list order, so a later duplicate key overwrites an earlier one. The
        /// first exception ends the loop, and the remaining pairs are not applied.
        /// </summary>
        public static TConf ApplyDiffValue<TConf>(this TConf config, List<KeyValuePair<string, object>> newValues)
        {
            try
            {
                System.Reflection.PropertyInfo[] propertyInfos = config.GetType().GetProperties();

                foreach (KeyValuePair<string, object> newValue in newValues)
                {
                    System.Reflection.PropertyInfo matchedProperty = propertyInfos.FirstOrDefault(entity => entity.GetAttrValueOrName().ToLower().Equals(newValue.Key.ToLower()));
                    if (matchedProperty != null)
                    {
                        Type t = Nullable.GetUnderlyingType(matchedProperty.PropertyType) ?? matchedProperty.PropertyType;
                        matchedProperty.SetValue(config, Convert.ChangeType(newValue.Value, t), null);
                    }
                }

                return config;
            }
            catch
            {
                return config;
            }
        }

        /// <summary>
        /// Only non-null properties holding BaseDeviceData contribute. Add throws if two of them
        /// yield the same key, for example two properties of the same data type, which share a key
        /// prefix.
        /// </summary>
        public static Dictionary<string, string> ToDictionary(this DeviceInformation obj)
        {
            Dictionary<string, string> attrs = new Dictionary<string, string>();

            obj.GetType()
                .GetProperties()
                .ToList()
                .ForEach(property =>
                {
                    object propValue = property.GetValue(obj);
                    if (propValue == null)
                    {
                        return;
                    }

                    if (propValue is BaseDeviceData propertyData)
                    {
                        foreach (KeyValuePair<string, string> item in propertyData.ToDictionary())
                        {
                            attrs.Add(item.Key, item.Value);
                        }
                    }
                });

            return attrs;
        }

        /// <summary>
        /// Same walk as ToDictionary, but the list keeps duplicate keys instead of throwing.
        /// </summary>
        public static List<KeyValuePair<string, string>> ToKeyValuePairs(this DeviceInformation obj)
        {
            List<KeyValuePair<string, string>> attrs = new List<KeyValuePair<string, string>>();

            obj.GetType()
                .GetProperties()
                .ToList()
                .ForEach(property =>
                {
                    object propValue = property.GetValue(obj);
                    if (propValue == null)
                    {
                        return;
                    }

                    if (propValue is BaseDeviceData propertyData)
                    {
                        foreach (KeyValuePair<string, string> item in propertyData.ToDictionary())
                        {
                            attrs.Add(item);
                        }
                    }
                });

            return attrs;
        }

        /// <summary>
        /// Null data gives an empty dictionary. Null-valued properties are left out, and the rest
        /// are stored as ToString text.
        /// </summary>
        public static Dictionary<string, string> ToDictionary(this BaseDeviceData data)
        {
            Dictionary<string, string> attrs = new Dictionary<string, string>();

            if (data == null)
            {
                return attrs;
            }

            Type deviceType = data.GetType();

            deviceType.GetProperties()
                .ToList()
                .ForEach(property =>
                {
                    object valueProperty = property.GetValue(data);
                    if (valueProperty == null)
                    {
                        return;
                    }

                    // A data type resolving to "Cpu" with a property resolving to "Cores" that
                    // holds 4 gives the key "Win32.Cpu.Cores" with the value "4".
                    string key = string.Format(AttrKeyTemplate, deviceType.GetAttrValueOrName(), property.GetAttrValueOrName());

                    // Uses the indexer, so a repeated key overwrites instead of throwing.
                    attrs[key] = valueProperty.ToString();
                });

            return attrs;
        }

        private static string AttrKeyTemplate = "Win32.{0}.{1}";
    }
}
