/*
 * Gathers the client's route strings in one place, with fixed paths as constants and per-record
 * paths built by static methods from an id. Agent and sales pages use the same path shape and
 * differ only in the AgentRoute or SalesRoute prefix, which is spliced in by interpolation.
 * Constant interpolated strings need every part to be a constant, so these prefixes have to stay
 * const.
 */
namespace Evberel;

// ReSharper disable InconsistentNaming
public static class PageRoutes
{
    /// <summary>
    /// The prefixes have no slashes, and every route that uses them adds the leading slash and the
    /// separators.
    /// </summary>
    public const string AgentRoute = "agent";
    public const string SalesRoute = "sales";

    public const string Index = "/";
    public const string SignIn = "/sign-in";
    public const string Logout = "/logout";
    public const string ForgotPassword = "/forgot-password";
    public const string NotFound = "/not-found";

    public const string AgentBookingsList = $"/{AgentRoute}/bookings";
    public const string SalesBookingsList = $"/{SalesRoute}/bookings";

    public const string SalesInvoiceBatches = $"/{SalesRoute}/invoicebatches";

    public const string CorporateAboutUs = "/corporate/about-us";
    public const string CorporateContactUs = "/corporate/contact-us";
    public const string CorporateCookies = "/corporate/cookies";
    public const string CorporateHelp = "/corporate/help";
    public const string CorporatePrivacy = "/corporate/privacy";
    public const string CorporateTermsAndConditions = "/corporate/terms";
    public const string AccountSettings = "/account/settings";

    public const string ManageAgents = "/agents";
    
    public static string GetAgentBookingDetailsRoute(string id) => $"/{AgentRoute}/booking/{id}";
    public static string GetSalesBookingDetailsRoute(string id) => $"/{SalesRoute}/booking/{id}";
    /// <summary>
    /// The edit and reservation routes carry no agent or sales prefix and are shared by both roles.
    /// </summary>
    public static string GetBookingEditRoute(string id) => $"/bookings/edit/{id}";
    
    /// <summary>
    /// AGENT OR SALES PERSON PRINT NAVIGATION
    /// </summary>
    public static string GetAgentBookingDetailsPrintRoute(string id) => $"/{AgentRoute}/booking/{id}/print";
    public static string GetSalesBookingDetailsPrintRoute(string id) => $"/{SalesRoute}/booking/{id}/print";
    
    public static string GetAgentBookingDetailsPrintConfirmationRoute(string id) => $"/{AgentRoute}/booking/{id}/printconfirmation";
    
    public static string GetBookingReservationRoute(string bookingId) => $"/bookings/{bookingId}/reservations";
    /// <summary>
    /// With bookingId "B1" and coreProductId 5, the result is
    /// /bookings/B1/reservations?guest=&lt;guid&gt;&amp;coreproduct=5, where the Guid appears in
    /// its default hyphenated form.
    /// </summary>
    public static string GetBookingReservationRoute(string bookingId, Guid guestId, int coreProductId) => $"/bookings/{bookingId}/reservations?guest={guestId}&coreproduct={coreProductId}";
    public static string GetBusinessProfileRoute(string tradingEntityId) => $"/business-profile/{tradingEntityId}";
}
