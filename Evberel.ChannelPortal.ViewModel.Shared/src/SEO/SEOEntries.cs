namespace Evberel.ChannelPortal.ViewModel.SEO;

/// <summary>
/// Names of the pages that carry SEO metadata; pages pass them by nameof to their SEO hint.
/// </summary>
public enum SEOEntries
{
    AboutUs,
    ContactUs,
    Cookies,
    Help,
    Privacy,
    Terms
}
