/*
 * Shows one booking to an agent. On initialization it adds a breadcrumb for the current page,
 * sends users who are not agents to the not-found route, and loads the booking by the route Id
 * under an activity monitor. The loaded booking backs the audit toggle and the edit action, which
 * can move a pending confirmation into edit status before opening the edit page.
 */
using Evberel.ChannelPortal.Client.Pages.Auditing;
using Evberel.ChannelPortal.Client.Pages.BookingDetails.Components;
using Evberel.ChannelPortal.Client.Services;
using Evberel.ChannelPortal.Client.Shared.Helpers;
using Evberel.ChannelPortal.Client.State.Booking;
using Evberel.ChannelPortal.Client.State.User;
using Evberel.ChannelPortal.Components.Client;
using Evberel.ChannelPortal.ViewModel.Shared.Models;
using Humanizer;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.Extensions.Localization;
using System.Collections.Generic;
using System.Threading.Tasks;
using TraderX.Core.Essentials.Shared.Services;
using TraderX.Core.Shared.Client.StateManagement;

namespace Evberel.ChannelPortal.Client.Pages.BookingDetails;

[Layout(typeof(Shared.Layouts.MainLayout))]
[Authorize]
[Route("/agent/booking/{Id}")]
public partial class AgentBookingDetails : ComponentBase
{
    [Parameter]
    public string Id { get; set; }

    /// <summary>
    /// Wraps the page load so that work is tracked while it runs.
    /// </summary>
    ActivityMonitor _activityMonitor = new ActivityMonitor();
    private Evberel.ChannelPortal.ViewModel.Shared.Models.BookingDetails _bookingDetail;
    private bool _showAuditPage;


    string _pageTitle => _localizer["Booking Details"];
    List<KeyValuePair<string, string>> _items { get; set; }

    protected override async Task OnInitializedAsync()
    {
        // The breadcrumb pairs the localized title with the full current URI, and the list is read
        // back afterwards so _items includes this entry.
        _breadcrumbsHandler.Add(new KeyValuePair<string, string>(_pageTitle, _navigationManager.Uri));
        _items = _breadcrumbsHandler.List();

        if (!_userService.IsUserStateAgent())
        {
            _navigationManager.NavigateTo("/not-found", false, false);
        }

        await _activityMonitor.RunTask(InitializePage());

        await base.OnInitializedAsync();
    }
    private async Task InitializePage()
    {
        // A blank or whitespace Id skips the fetch and leaves _bookingDetail null.
        if (!string.IsNullOrWhiteSpace(Id))
        {
            _bookingDetail = await _bookingService.GetAgentBookingDetails(Id);
        }
    }
    void ToggleAuditView() => _showAuditPage = !_showAuditPage;
    async Task HandleEditButton()
    {
        // Only a ConfirmedPending booking is updated, and the update is awaited before navigating,
        // so the status change completes before the edit page opens. Bookings with any other
        // status go straight to the edit route.
        if(_bookingDetail.Status == BookingStatus.ConfirmedPending)
        {
            await _bookingService.UpdateStatusToConfirmedEdit(_bookingDetail);
        }
        _navigationManager.NavigateTo(PageRoutes.GetBookingEditRoute(Id), false, false);
    }

    [Inject] BreadcrumbsHandler _breadcrumbsHandler { get; set; }
    [Inject] UserService _userService { get; set; }
    [Inject] NavigationManager _navigationManager { get; set; }
    [Inject] ICultureProvider _cultureProvider { get; set; }
    [Inject] BookingService _bookingService { get; set; }
    [Inject] IStringLocalizer<AgentBookingDetails> _localizer { get; set; }
}
