/*
 * Renders the outcome of a bulk booking confirmation: a localized summary of how many of
 * TotalBookings were confirmed and how many failed, followed by one link per failed booking that
 * leads to that booking's edit page. The failure count is read from FailedBookings, so that list
 * must be set before the component renders.
 */
using Evberel.ChannelPortal.Components.Client;
using Evberel.ChannelPortal.ViewModel.Shared.Models;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Routing;
using Microsoft.Extensions.Localization;

namespace Evberel.ChannelPortal.Client.Shared.Components.Modals;

public class BookingBulkConfirmationErrorModal : ComponentBase
{
    [CascadingParameter]
    public ModalInstance? Instance { get; set; }
    [Parameter]
    public int TotalBookings { get; set; }
    [Parameter]
    public List<BookingIdAndReferences> FailedBookings { get; set; } = null!;
    [Inject]
    private IStringLocalizer<BookingBulkConfirmationErrorModal> _localizer { get; set; } = null!;
    private void Close()
    {
        Instance!.Cancel();
    }

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenComponent<Text>(0);
        builder.AddAttribute(1, "ChildContent", (RenderFragment)(content =>
        {
            // The success count is TotalBookings minus the failures; with 10 total and 3 failed,
            // the placeholders become 7, 10 and 3.
            var failedCount = FailedBookings.Count;
            content.AddContent(2, _localizer["{0}/{1} bookings successfully confirmed. {2} bookings could not be confirmed. Please review them and resubmit.",
                TotalBookings - failedCount, TotalBookings, failedCount].Value);
        }));
        builder.CloseComponent();

        // The sequence numbers repeat on every pass, which is the usual Blazor pattern inside
        // loops; each failed booking becomes a div wrapping one link.
        foreach (var booking in FailedBookings)
        {
            builder.OpenElement(3, "div");
            builder.OpenComponent<NavLink>(4);
            builder.AddAttribute(5, "class", "btn-link");
            builder.AddAttribute(6, "href", PageRoutes.GetBookingEditRoute(booking.Id));
            // The target opens the edit page in a new browser tab, so the current page stays where
            // it is.
            builder.AddAttribute(7, "target", "_blank");
            builder.AddAttribute(8, "ChildContent", (RenderFragment)(link =>
            {
                link.AddContent(9, booking.BookingReference);
                link.AddContent(10, " ");
                link.AddContent(11, booking.AgentReference);
            }));
            builder.CloseComponent();
            builder.CloseElement();
        }
    }
}
