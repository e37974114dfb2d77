/*
 * Returns the EnumMember string of an enum value by matching its ToString name to a declared
 * member. A value with no attribute, or with no member of that name, gives an empty string instead
 * of null.
 */
using System.Linq;
using System.Reflection;
using System.Runtime.Serialization;

namespace TerminalService.SDK.Extensions
{
    public static class EnumExtensions
    {
        public static string GetValue<T>(this T value) where T : System.Enum
        {
            return typeof(T).GetTypeInfo()
                    .DeclaredMembers.SingleOrDefault(x => x.Name == value.ToString())
                    ?.GetCustomAttribute<EnumMemberAttribute>(false)
                    ?.Value ?? string.Empty;
        }
    }
}
