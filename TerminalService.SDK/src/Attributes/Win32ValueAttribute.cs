using System;

namespace TerminalService.SDK.Attributes
{
    /// <summary>
    /// Attribute for configuring device attributes.
    /// </summary>
    /// <seealso cref="System.Attribute" />
    public class Win32ValueAttribute : Attribute
    {
        /// <summary>
        /// Gets the name of the key for the attribute.
        /// </summary>
        /// <value>value for the attribute.</value>
        public string Value { get; }

        /// <summary>
        /// Properties the specified attr key name.
        /// </summary>
        /// <param name="value">value for the attribute.</param>
        public Win32ValueAttribute(string value)
        {
            // Read through GetAttrValueOrName, which uses it instead of the member name when
            // building attribute keys and matching configuration values.
            Value = value;
        }
    }
}
