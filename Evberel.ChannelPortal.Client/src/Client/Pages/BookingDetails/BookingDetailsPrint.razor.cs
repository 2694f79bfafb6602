/*
 * Prints a booking. It loads the booking for the route Id, using the sales or agent lookup
 * depending on the user type segment. After a render that has the booking loaded, it opens the
 * browser print dialog through JavaScript interop.
 */
using Evberel.ChannelPortal.Client.Pages.BookingDetails.Components;
using Evberel.ChannelPortal.Client.State.Booking;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.JSInterop;
using System.Threading.Tasks;
using TraderX.Core.Shared.Client.StateManagement;
using Microsoft.Extensions.Localization;

namespace Evberel.ChannelPortal.Client.Pages.BookingDetails;

[Authorize]
[Route("/{UserType}/booking/{Id}/print")]
public partial class BookingDetailsPrint : ComponentBase
{
    [Parameter] public string Id { get; set; }
    [Parameter] public string UserType { get; set; }

    [Inject] BookingService _bookingService { get; set; }
    [Inject] IJSRuntime _jsRuntime { get; set; }
    [Inject] IStringLocalizer<BookingDetailsPrint> _localizer { get; set; }

    ActivityMonitor _activityMonitor = new ActivityMonitor();
    private Evberel.ChannelPortal.ViewModel.Shared.Models.BookingDetails _bookingDetail;

    protected override async Task OnInitializedAsync()
    {
        await _activityMonitor.RunTask(InitializePage());

        await base.OnInitializedAsync();
    }

    private async Task InitializePage()
    {
        // Both route values must be non-blank. Otherwise nothing loads, _bookingDetail stays null
        // and printing is never triggered.
        if (!string.IsNullOrWhiteSpace(Id) && !string.IsNullOrWhiteSpace(UserType))
        {
            switch (UserType)
            {
                // Only "sales" uses the sales lookup, while "agent" and any other value fall
                // through to the agent lookup.
                case "sales":
                    _bookingDetail = await _bookingService.GetSalesBookingDetails(Id);
                    break;
                case "agent":
                default:
                    _bookingDetail = await _bookingService.GetAgentBookingDetails(Id);
                    break;
            }
        }
    }

    protected override async Task OnAfterRenderAsync(bool firstRender)
    {
        // The first render can happen while loading is still pending, so printing waits for a
        // later render that has the booking. A 200 ms pause then comes before the browser's print
        // function is called.
        if (_bookingDetail != null && !firstRender)
        {
            await Task.Delay(200);
            await _jsRuntime.InvokeVoidAsync("print");
        }

        await base.OnAfterRenderAsync(firstRender);
    }
}
