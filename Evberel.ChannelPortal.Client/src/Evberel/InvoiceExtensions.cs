/*
 * Turns an InvoiceStatus into the ChipStatus value and the inner SVG path markup shown for an
 * invoice, drawing on the same chip set and icon shapes as the booking mapping. The two methods
 * are separate switches with no shared state, so either can be called on its own.
 */
using Evberel.ChannelPortal.Components.Client;
using Evberel.ChannelPortal.ViewModel.Shared.Models.Invoice;

namespace Evberel;

/// <summary>
/// Maps invoice states onto the booking chip set and icons. Created reuses the PaymentRequired chip
/// and icon, and Paid reuses the Invoiced ones.
/// </summary>
public static class InvoiceExtensions
{
    /// <summary>
    /// Only Created and Paid have their own mapping; every other value goes to the default branch.
    /// </summary>
    public static ChipStatus AsChipStatus(this InvoiceStatus invoiceStatus)
    {
        switch (invoiceStatus)
        {
            case InvoiceStatus.Created:
                return ChipStatus.PaymentRequired;
            case InvoiceStatus.Paid:
                return ChipStatus.Invoiced;
            // The booking mapping falls back to UnKnown, but this one falls back to None, so an
            // unmapped invoice and an unmapped booking get different ChipStatus values.
            default:
                // Unlisted statuses get no chip status.
                return ChipStatus.None;
        }
    }
    
    public static string AsIconMarkup(this InvoiceStatus invoiceStatus)
    {
        switch (invoiceStatus)
        {
            // This path is a literal copy of the PaymentRequired booking icon, so a change to that
            // icon must be made in both places for them to match.
            case InvoiceStatus.Created:
                return
                    "<path fill=\"currentColor\" d=\"M11.5.571c-2.274 0-4.498.67-6.39 1.926a11.444 11.444 0 0 0-4.235 5.13 11.363 11.363 0 0 0-.654 6.603 11.407 11.407 0 0 0 3.147 5.851 11.523 11.523 0 0 0 5.888 3.128c2.231.44 4.543.215 6.645-.65a11.485 11.485 0 0 0 5.16-4.21 11.379 11.379 0 0 0 1.064-10.723 11.423 11.423 0 0 0-2.493-3.707A11.505 11.505 0 0 0 15.9 1.44 11.562 11.562 0 0 0 11.5.571Zm1.012 18.012V20h-2.013v-1.474a4.652 4.652 0 0 1-2.217-1.204 4.608 4.608 0 0 1-1.255-2.18l1.897-.765c.136.642.48 1.223.977 1.654.498.43 1.124.689 1.783.735 1.07 0 2.277-.549 2.277-1.84 0-1.097-.805-1.669-2.622-2.32-1.265-.446-3.853-1.177-3.853-3.783a3.506 3.506 0 0 1 .888-2.236A3.546 3.546 0 0 1 10.5 5.44V4h2.013v1.417a3.95 3.95 0 0 1 1.878.86c.538.449.946 1.032 1.181 1.689l-1.817.765a2.209 2.209 0 0 0-.835-1.128 2.231 2.231 0 0 0-1.35-.403c-.805 0-2.082.423-2.082 1.589 0 1.085.99 1.497 3.037 2.171 2.76.949 3.461 2.343 3.461 3.943-.023.93-.39 1.82-1.03 2.498-.641.679-1.51 1.1-2.443 1.182Z\"/>";
            // This is likewise a copy of the Invoiced booking icon; it is only the path element,
            // so the caller supplies the surrounding svg element.
            case InvoiceStatus.Paid:
                return
                    "<path fill=\"currentColor\" d=\"M11.5.571c-1.51 0-3.006.296-4.4.87A11.505 11.505 0 0 0 3.367 3.92 11.393 11.393 0 0 0 0 12c0 3.031 1.212 5.938 3.368 8.081A11.506 11.506 0 0 0 7.1 22.56c1.395.574 2.89.87 4.401.87 3.05 0 5.975-1.204 8.132-3.348A11.393 11.393 0 0 0 23 12c0-1.5-.297-2.987-.875-4.374a11.425 11.425 0 0 0-2.493-3.707A11.505 11.505 0 0 0 15.9 1.44 11.562 11.562 0 0 0 11.5.571ZM16.33 16.8l-5.98-3.657V6.286h1.725v5.943l5.175 3.085-.92 1.486Z\"/>";
            default:
                // An empty string means no icon is drawn.
                return string.Empty;
        }
    }
}
