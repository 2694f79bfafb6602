using System.Linq;
using System.Reflection;
using Newtonsoft.Json;

namespace Evberel.ChannelPortal.ViewModel.Shared.Models.Enums
{
    /// <summary>
    /// Provides general extensions for enum values.
    /// </summary>
    public static class EnumExtensions
    {
        /// <summary>
        /// Gets the <see cref="JsonPropertyAttribute"/> for the given enum entry and gets its <see cref="JsonPropertyAttribute.PropertyName"/>.
        /// If no entry found, provides the <paramref name="enumValue"/> string instead (e.g. typically the property name of the entry in the enum).
        /// </summary>
        /// <typeparam name="TEnum">The type of the enum.</typeparam>
        /// <param name="enumValue">The value for the entry.</param>
        /// <returns>The json property name or else this value.</returns>
        public static string GetPropertyName<TEnum>(this TEnum enumValue)
        {
            // The JSON name is looked up by the member name ToString gives. A combined flags value
            // such as "A, B" matches no member and falls back to this string.
            var valueName = enumValue.ToString();

            // Members without JsonPropertyAttribute are dropped. When none matches, FirstOrDefault
            // yields a default tuple whose Item2 is null rather than throwing.
            var jsonPropertyAttr = enumValue
                .GetType()
                .GetMembers()
                .Select(member => (member.Name,
                    member.GetCustomAttributes(typeof(JsonPropertyAttribute), false).FirstOrDefault() as JsonPropertyAttribute))
                .Where(p => p.Item2 != null)
                .ToArray()
                .FirstOrDefault(item => item.Name == valueName)
                .Item2;

            // An attribute with no PropertyName set also falls back to the enum name.
            return jsonPropertyAttr?.PropertyName ?? valueName;
        }
    }
}
