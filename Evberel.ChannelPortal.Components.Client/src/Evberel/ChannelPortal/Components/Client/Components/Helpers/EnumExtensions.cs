namespace Evberel.ChannelPortal.Components.Client.Components.Helpers;

/// <summary>
/// CSS name of each style: the lower-case main name, so other names for a style give the same class.
/// </summary>
public static class EnumExtensions
{
    public static string ToCssString(this Typography typography) => typography switch
    {
        Typography.Display1 => "display1",
        Typography.Display2 => "display2",
        Typography.Header1 => "header1",
        Typography.Header2 => "header2",
        Typography.Subheading1 => "subheading1",
        Typography.Subheading2 => "subheading2",
        Typography.Label1 => "label1",
        Typography.Label2 => "label2",
        Typography.Label3 => "label3",
        _ => "body",
    };

    public static string ToCssString(this Variant variant) => variant.ToString().ToLowerInvariant();

    public static string ToCssString(this BannerVariant variant) => variant switch
    {
        BannerVariant.Success => "success",
        BannerVariant.Warning => "warning",
        BannerVariant.Info => "info",
        _ => "error",
    };
}
