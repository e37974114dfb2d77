using System;
using System.Reflection;
using TerminalService.SDK.Attributes;

namespace TerminalService.SDK.Extensions
{
	internal static class AttributeExtension
	{
		/// <summary>
		/// Собственный атрибут или имя свойства.
		/// </summary>
		/// <param name="property">Свойство.</param>
		/// <returns>Наименование.</returns>
		public static string GetAttrValueOrName(this PropertyInfo property)
		{
			// The attribute value wins over the member name; for example,
			// OperatingSystemData.OperatingSystem yields Caption.
			var attr = property.GetCustomAttribute(typeof(Win32ValueAttribute));
			return attr != null
				? ((Win32ValueAttribute)attr).Value
				: property.Name;
		}

		/// <summary>
		/// Собственный атрибут или имя свойства.
		/// </summary>
		/// <param name="type">Свойство.</param>
		/// <returns>Наименование.</returns>
		public static string GetAttrValueOrName(this Type type)
		{
			// A null type gives an empty string rather than throwing. Bios yields BIOS from its
			// attribute.
			if (type == null)
				return string.Empty;

			var attr = type.GetCustomAttribute(typeof(Win32ValueAttribute));
			return attr != null
				? ((Win32ValueAttribute)attr).Value
				: type.Name;
		}
	}
}
