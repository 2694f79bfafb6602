/*
 * Offers string helpers for page titles and URL slugs.
 */
using System.Text.RegularExpressions;

namespace Evberel;

public static class ChannelPortalExtensions
{
    public static string AdjustTitle(this string title)
    {
        return title + " - Channel Portal";
    }

    public static string Slugify(string value)
    {
        if (value == null)
        {
            return "";
        }

        // Lowercases, removes characters other than a-z, digits, whitespace and hyphens, collapses
        // whitespace runs, trims, then turns spaces into hyphens: "Hello,  World!" becomes
        // "hello-world".
        return Regex.Replace(Regex.Replace(Regex.Replace(value.ToLower(), @"[^a-z0-9\s-]", ""), @"\s+", " ").Trim(), @"\s", "-");
    }
}
