/*
 * Translates a booking status into two pieces of display data: a chip status value and inline SVG
 * path markup for its icon. Both methods are separate switches over the same enum, so a status
 * added to the enum has to be added to each of them. Values that match no case fall to a default
 * of ChipStatus.UnKnown or an empty string.
 */
using Evberel.ChannelPortal.Components.Client;
using Evberel.ChannelPortal.ViewModel.Shared.Models;

namespace Evberel;

public static class BookingDetailsExtensions
{
    /// <summary>
    /// Several statuses map to a chip with a different name: Deleted shows as Cancelled and
    /// Cancelled shows as CancellationFee. Any other enum value, including an integer cast to
    /// BookingStatus that has no named member, yields UnKnown.
    /// </summary>
    public static ChipStatus AsChipStatus(this BookingStatus bookingStatus)
    {
        switch (bookingStatus)
        {
            case BookingStatus.New:
                return ChipStatus.New;
            case BookingStatus.Deleted:
                return ChipStatus.Cancelled;
            case BookingStatus.Cancelled:
                return ChipStatus.CancellationFee;
            case BookingStatus.Draft:
            // BookingUpdateRequired falls through to the Draft case, so the two statuses look the
            // same as chips.
            case BookingStatus.BookingUpdateRequired:
                return ChipStatus.Draft;
            case BookingStatus.PaymentRequired:
                return ChipStatus.PaymentRequired;
            case BookingStatus.Invoiced:
                return ChipStatus.Invoiced;
            default:
                return ChipStatus.UnKnown;
        }
    }
    
    /// <summary>
    /// Returns only a path element, not a complete svg element, so the caller has to wrap it in an
    /// svg tag. Every path uses fill currentColor, so the icon takes the text color of its
    /// container.
    /// </summary>
    public static string AsIconMarkup(this BookingStatus bookingStatus)
    {
        switch (bookingStatus)
        {
            case BookingStatus.New:
                return "<path fill=\"currentColor\" d=\"M9.2 17.714 3.45 12l1.622-1.623L9.2 14.48l8.729-8.674 1.621 1.623L9.2 17.714ZM11.5.571c-2.274 0-4.498.67-6.39 1.926a11.444 11.444 0 0 0-4.235 5.13 11.363 11.363 0 0 0-.654 6.603 11.407 11.407 0 0 0 3.147 5.851 11.523 11.523 0 0 0 5.888 3.128c2.231.44 4.543.215 6.645-.65a11.485 11.485 0 0 0 5.16-4.21 11.379 11.379 0 0 0 1.064-10.723 11.423 11.423 0 0 0-2.493-3.707A11.505 11.505 0 0 0 15.9 1.44 11.562 11.562 0 0 0 11.5.571Z\"/>";
            case BookingStatus.Deleted:
                return
                    "<path fill=\"currentColor\" d=\"M13,13H11V7H13M13,17H11V15H13M12,2A10,10 0 0,0 2,12A10,10 0 0,0 12,22A10,10 0 0,0 22,12A10,10 0 0,0 12,2Z\"/>";
            case BookingStatus.Cancelled:
                return
                    "<path fill=\"currentColor\" d=\"M12 0c6.6 0 12 5.4 12 12s-5.4 12-12 12S0 18.6 0 12 5.4 0 12 0Zm6 6h-3l-1.2-1.2h-3.6L9 6H6v2.4h12V6ZM8.4 19.2h7.2c.72 0 1.2-.48 1.2-1.2V9.6H7.2V18c0 .72.48 1.2 1.2 1.2Z\"/>";
            case BookingStatus.Draft:
                return
                "<path fill=\"currentColor\" d=\"M11.429.571A11.418 11.418 0 0 0 0 12c0 6.32 5.109 11.429 11.429 11.429S22.857 18.32 22.857 12 17.75.571 11.43.571Zm3.542 5.795c.16 0 .32.057.458.183L16.88 8a.602.602 0 0 1 0 .891l-1.143 1.143-2.343-2.343 1.143-1.142a.579.579 0 0 1 .434-.183ZM12.72 8.354l2.354 2.355-6.925 6.925H5.794V15.28l6.926-6.926Z\"/>";
            case BookingStatus.PaymentRequired:
                return
                "<path fill=\"currentColor\" d=\"M11.5.571c-2.274 0-4.498.67-6.39 1.926a11.444 11.444 0 0 0-4.235 5.13 11.363 11.363 0 0 0-.654 6.603 11.407 11.407 0 0 0 3.147 5.851 11.523 11.523 0 0 0 5.888 3.128c2.231.44 4.543.215 6.645-.65a11.485 11.485 0 0 0 5.16-4.21 11.379 11.379 0 0 0 1.064-10.723 11.423 11.423 0 0 0-2.493-3.707A11.505 11.505 0 0 0 15.9 1.44 11.562 11.562 0 0 0 11.5.571Zm1.012 18.012V20h-2.013v-1.474a4.652 4.652 0 0 1-2.217-1.204 4.608 4.608 0 0 1-1.255-2.18l1.897-.765c.136.642.48 1.223.977 1.654.498.43 1.124.689 1.783.735 1.07 0 2.277-.549 2.277-1.84 0-1.097-.805-1.669-2.622-2.32-1.265-.446-3.853-1.177-3.853-3.783a3.506 3.506 0 0 1 .888-2.236A3.546 3.546 0 0 1 10.5 5.44V4h2.013v1.417a3.95 3.95 0 0 1 1.878.86c.538.449.946 1.032 1.181 1.689l-1.817.765a2.209 2.209 0 0 0-.835-1.128 2.231 2.231 0 0 0-1.35-.403c-.805 0-2.082.423-2.082 1.589 0 1.085.99 1.497 3.037 2.171 2.76.949 3.461 2.343 3.461 3.943-.023.93-.39 1.82-1.03 2.498-.641.679-1.51 1.1-2.443 1.182Z\"/>";
            case BookingStatus.Invoiced:
                return
                    "<path fill=\"currentColor\" d=\"M11.5.571c-1.51 0-3.006.296-4.4.87A11.505 11.505 0 0 0 3.367 3.92 11.393 11.393 0 0 0 0 12c0 3.031 1.212 5.938 3.368 8.081A11.506 11.506 0 0 0 7.1 22.56c1.395.574 2.89.87 4.401.87 3.05 0 5.975-1.204 8.132-3.348A11.393 11.393 0 0 0 23 12c0-1.5-.297-2.987-.875-4.374a11.425 11.425 0 0 0-2.493-3.707A11.505 11.505 0 0 0 15.9 1.44 11.562 11.562 0 0 0 11.5.571ZM16.33 16.8l-5.98-3.657V6.286h1.725v5.943l5.175 3.085-.92 1.486Z\"/>";
            // Statuses with no case here, such as BookingUpdateRequired, get no markup, even
            // though BookingUpdateRequired has a Draft chip.
            default:
                return string.Empty;
        }
    }
}
