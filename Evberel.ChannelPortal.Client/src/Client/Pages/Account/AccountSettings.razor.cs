/*
 * Shows and edits the signed-in user's account name, and lets the user ask for a password reset
 * email. On initialisation the page adds itself to the breadcrumb trail and subscribes to
 * auth-ready user events. It then runs GetAccountDetails through the activity monitor, which
 * splits the user's display name into the first and last name fields of the shared update request
 * and enables both buttons. Save validates the form, sends that request, refreshes identity and
 * refills the fields. Change Password sends a reset request for the stored email, and Dispose
 * removes the subscription made during initialisation.
 */
using System.Linq.Expressions;
using Evberel.ChannelPortal.Client.Services;
using Evberel.ChannelPortal.Client.Shared.ActivityMonitor;
using Evberel.ChannelPortal.Client.Shared.Components.Atoms;
using Evberel.ChannelPortal.Client.Shared.Components.Molecules;
using Evberel.ChannelPortal.Client.Shared.Helpers;
using Evberel.ChannelPortal.Client.Shared.Layouts;
using Evberel.ChannelPortal.Client.State.Account;
using Evberel.ChannelPortal.Client.State.Pattern;
using Evberel.ChannelPortal.Client.State.User;
using Evberel.ChannelPortal.Components.Client;
using Evberel.ChannelPortal.Components.Shared;
using Evberel.ChannelPortal.ViewModel.Shared;
using Evberel.ChannelPortal.ViewModel.Shared.Models;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Routing;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.AspNetCore.WebUtilities;
using Microsoft.Extensions.Localization;
using TraderX.Core.Shared.Client.StateManagement;

namespace Evberel.ChannelPortal.Client.Pages.Account;

[Layout(typeof(MainLayout))]
[Route("/account/settings")]
public class AccountSettings : ComponentBase, IDisposable
{
    [Inject] private NavigationManager _navigationManager { get; set; } = null!;
    [Inject] private BreadcrumbsHandler _breadcrumbsHandler { get; set; } = null!;
    [Inject] private AccountService _accountService { get; set; } = null!;
    [Inject] private GlobalServiceLayer _globalServiceLayer { get; set; } = null!;
    [Inject] private UserService _userService { get; set; } = null!;

    [Inject] private IEvberelBannerService _bannerService { get; set; } = null!;
    [Inject] private IStringLocalizer<AccountSettings> _localizer { get; set; } = null!;

    /// <summary>
    /// Single instance that the name inputs write into, GetAccountDetails refills and HandleSave
    /// sends.
    /// </summary>
    private AccountDetailUpdateRequest _accountDetailUpdateRequest = new();
    /// <summary>
    /// Starts true so Save and Change Password stay disabled until GetAccountDetails has filled the
    /// form. Each handler sets it true again for the length of its request.
    /// </summary>
    private bool _disableButtons = true;
    private string? _email;
    /// <summary>
    /// Set by the reference capture on the EditForm during rendering. HandleSave reads its
    /// EditContext to validate, because Save is not a form submit button.
    /// </summary>
    private EditForm? _editForm;
    private bool _isSeller;
    private string _pageTitle => _localizer["Account Settings"];
    private ActivityMonitor _activityMonitor = new();

    /// <summary>
    /// Assigned synchronously at the start of OnInitializedAsync, before any await, so it is
    /// already set when the first render reaches the Breadcrumbs component.
    /// </summary>
    private List<KeyValuePair<string, string>> _items { get; set; } = null!;

    /// <summary>
    /// The integer passed with each Open, Add and capture call is a fixed sequence number for that
    /// position in the source. The renderer uses these numbers to match frames between renders, so
    /// new frames need new unused numbers rather than shifted ones.
    /// </summary>
    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenComponent<PageTitle>(0);
        builder.AddAttribute(1, "ChildContent", (RenderFragment)(titleBuilder =>
        {
            titleBuilder.AddContent(2, ChannelPortalExtensions.AdjustTitle(_pageTitle));
        }));
        builder.CloseComponent();
        builder.AddMarkupContent(3, "\r\n\r\n");

        builder.OpenComponent<ChannelPortalActivityStatusView>(4);
        builder.AddAttribute(5, "Monitor", _activityMonitor);
        // Everything the page shows beyond the title goes in Loaded: the breadcrumbs, the Save
        // action, the heading and the form. The status view receives _activityMonitor alongside
        // it.
        builder.AddAttribute(6, "Loaded", (RenderFragment)(loadedBuilder =>
        {
            loadedBuilder.OpenComponent<NavigationContentSetter>(7);
            loadedBuilder.AddAttribute(8, "ChildContent", (RenderFragment)(navigationBuilder =>
            {
                navigationBuilder.OpenComponent<Breadcrumbs>(9);
                navigationBuilder.AddAttribute(10, "Items", _items);
                navigationBuilder.CloseComponent();
                navigationBuilder.AddMarkupContent(11, "\r\n            ");

                navigationBuilder.OpenComponent<NavigationAction>(12);
                navigationBuilder.AddAttribute(13, "Actions", (RenderFragment)(actionsBuilder =>
                {
                    actionsBuilder.OpenComponent<Button>(14);
                    // Save is an ordinary click handler outside the EditForm, so nothing validates
                    // on click; HandleSave validates through the captured form itself.
                    actionsBuilder.AddAttribute(15, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, HandleSave));
                    actionsBuilder.AddAttribute(16, "Disabled", _disableButtons);
                    actionsBuilder.AddAttribute(17, "ChildContent", (RenderFragment)(buttonBuilder =>
                    {
                        buttonBuilder.AddContent(18, _localizer["Save"].Value);
                    }));
                    actionsBuilder.CloseComponent();
                }));
                navigationBuilder.CloseComponent();
            }));
            loadedBuilder.CloseComponent();
            loadedBuilder.AddMarkupContent(19, "\r\n        ");

            loadedBuilder.OpenComponent<ChannelPortalPageTitle>(20);
            loadedBuilder.AddAttribute(21, "Title", _localizer["Account Settings"].Value);
            loadedBuilder.CloseComponent();
            loadedBuilder.AddMarkupContent(22, "\r\n\r\n        ");

            loadedBuilder.OpenComponent<ChannelPortalPageContent>(23);
            loadedBuilder.AddAttribute(24, "ChildContent", (RenderFragment)(contentBuilder =>
            {
                contentBuilder.OpenComponent<Text>(25);
                contentBuilder.AddAttribute(26, "Typography", Typography.H5);
                contentBuilder.AddAttribute(27, "ChildContent", (RenderFragment)(textBuilder =>
                {
                    textBuilder.AddContent(28, _localizer["User Details"].Value);
                }));
                contentBuilder.CloseComponent();
                contentBuilder.AddMarkupContent(29, "\r\n    \r\n            ");

                contentBuilder.OpenComponent<EditForm>(30);
                contentBuilder.AddAttribute(31, "Model", _accountDetailUpdateRequest);
                // The form's content receives the EditContext as context, but the inputs bind
                // directly to the fields of _accountDetailUpdateRequest rather than through it.
                contentBuilder.AddAttribute(32, "ChildContent", (RenderFragment<EditContext>)(context => fieldsBuilder =>
                {
                    fieldsBuilder.OpenComponent<DataAnnotationsValidator>(33);
                    fieldsBuilder.CloseComponent();
                    fieldsBuilder.AddMarkupContent(34, "\r\n        \r\n                ");

                    fieldsBuilder.OpenComponent<TextInput>(35);
                    fieldsBuilder.AddAttribute(36, "Value", _email);
                    // The email input is read-only and has no ValueChanged, so _email only changes
                    // when GetAccountDetails runs.
                    fieldsBuilder.AddAttribute(37, "ValueExpression", (Expression<Func<string>>)(() => _email!));
                    fieldsBuilder.AddAttribute(38, "ValidateFor", (Expression<Func<string>>)(() => _email!));
                    fieldsBuilder.AddAttribute(39, "Readonly", true);
                    fieldsBuilder.CloseComponent();
                    fieldsBuilder.AddMarkupContent(40, "\r\n\r\n                ");

                    fieldsBuilder.OpenElement(41, "div");
                    fieldsBuilder.AddAttribute(42, "class", "d-flex");

                    fieldsBuilder.OpenElement(43, "div");
                    fieldsBuilder.AddAttribute(44, "class", "w-50 pe-2");
                    fieldsBuilder.OpenComponent<TextInput>(45);
                    fieldsBuilder.AddAttribute(46, "ValidateFor", (Expression<Func<string>>)(() => _accountDetailUpdateRequest.FirstName));
                    fieldsBuilder.AddAttribute(47, "DisplayName", _localizer["First Name"].Value);
                    fieldsBuilder.AddAttribute(48, "Required", true);
                    fieldsBuilder.AddAttribute(49, "Value", _accountDetailUpdateRequest.FirstName);
                    fieldsBuilder.AddAttribute(50, "ValueChanged", EventCallback.Factory.Create<string>(this, value => _accountDetailUpdateRequest.FirstName = value));
                    fieldsBuilder.AddAttribute(51, "ValueExpression", (Expression<Func<string>>)(() => _accountDetailUpdateRequest.FirstName));
                    fieldsBuilder.CloseComponent();
                    fieldsBuilder.CloseElement();
                    fieldsBuilder.AddMarkupContent(52, "\r\n                    ");

                    fieldsBuilder.OpenElement(53, "div");
                    fieldsBuilder.AddAttribute(54, "class", "w-50 ps-2");
                    fieldsBuilder.OpenComponent<TextInput>(55);
                    fieldsBuilder.AddAttribute(56, "ValidateFor", (Expression<Func<string>>)(() => _accountDetailUpdateRequest.LastName));
                    fieldsBuilder.AddAttribute(57, "DisplayName", _localizer["Last Name"].Value);
                    fieldsBuilder.AddAttribute(58, "Required", true);
                    fieldsBuilder.AddAttribute(59, "Value", _accountDetailUpdateRequest.LastName);
                    fieldsBuilder.AddAttribute(60, "ValueChanged", EventCallback.Factory.Create<string>(this, value => _accountDetailUpdateRequest.LastName = value));
                    fieldsBuilder.AddAttribute(61, "ValueExpression", (Expression<Func<string>>)(() => _accountDetailUpdateRequest.LastName));
                    fieldsBuilder.CloseComponent();
                    fieldsBuilder.CloseElement();

                    fieldsBuilder.CloseElement();
                }));
                // Stores the EditForm instance once it is created, which is what gives HandleSave
                // a non-null form to validate.
                contentBuilder.AddComponentReferenceCapture(62, reference => _editForm = (EditForm)reference);
                contentBuilder.CloseComponent();
                contentBuilder.AddMarkupContent(63, "\r\n\r\n            ");

                contentBuilder.OpenElement(64, "div");
                contentBuilder.AddAttribute(65, "class", "p-2 pt-4 d-flex justify-content-end gap-3");
                contentBuilder.OpenComponent<Button>(66);
                contentBuilder.AddAttribute(67, "Variant", Variant.Secondary);
                contentBuilder.AddAttribute(68, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, HandleChangePassword));
                contentBuilder.AddAttribute(69, "Disabled", _disableButtons);
                contentBuilder.AddAttribute(70, "ChildContent", (RenderFragment)(buttonBuilder =>
                {
                    buttonBuilder.AddContent(71, _localizer["Change Password"].Value);
                }));
                contentBuilder.CloseComponent();
                contentBuilder.CloseElement();
            }));
            loadedBuilder.CloseComponent();
        }));
        builder.CloseComponent();
    }

    protected override async Task OnInitializedAsync()
    {
        // Adds this page's title and current URI to the shared breadcrumb handler, then reads the
        // resulting list for the Breadcrumbs component.
        _breadcrumbsHandler.Add(new KeyValuePair<string, string>(_pageTitle, _navigationManager.Uri));

        _items = _breadcrumbsHandler.List();

        // UpdateState is registered here for auth-ready events and removed in Dispose using the
        // same handler.
        _globalServiceLayer.Subscribe(UpdateState, UserEvents.AuthReady);

        var userState = _userService.GetState();
        _isSeller = userState.ActingTradingEntity?.IsSeller ?? false;

        // GetAccountDetails contains no await, so the task it returns has already completed by the
        // time it is passed to RunTask.
        await _activityMonitor.RunTask(GetAccountDetails());

        await base.OnInitializedAsync();
    }

    /// <summary>
    /// Called by the service layer for auth-ready user events. Stores of any other type are
    /// ignored; a UserState refreshes _isSeller and triggers a render.
    /// </summary>
    private void UpdateState(IStore store)
    {
        if (store is UserState state)
        {
            _isSeller = state.ActingTradingEntity?.IsSeller ?? false;
            StateHasChanged();
        }
    }

    /// <summary>
    /// The first part becomes FirstName and the rest is rejoined with single spaces. For example,
    /// "Alpha Beta Gamma" gives "Alpha" and "Beta Gamma", and a single word gives an empty
    /// LastName. A doubled space in "Alpha  Beta" splits into "Alpha", "" and "Beta", so LastName
    /// becomes " Beta".
    /// </summary>
    private async Task GetAccountDetails()
    {
        var user = _userService.GetState();

        _email = user.Email;
        var nameParts = user.DisplayName.Split(" ");

        _accountDetailUpdateRequest.FirstName = nameParts.First();
        _accountDetailUpdateRequest.LastName = string.Join(" ", nameParts.Skip(1));

        // Enables both buttons only after the fields hold the name from the current user state.
        _disableButtons = false;

        StateHasChanged();
    }

    /// <summary>
    /// Requests a reset for the read-only email shown on the page, not for any typed value. Because
    /// the event handler renders when it first yields, the disabled buttons show while the request
    /// is awaited.
    /// </summary>
    private async Task HandleChangePassword()
    {
        _disableButtons = true;

        await _accountService.PasswordReset(new ForgotPasswordRequest { Email = _email });

        _disableButtons = false;
        
        await _bannerService.Open(_localizer["Password reset email sent"].Value, Evberel.ChannelPortal.Components.Client.BannerVariant.Success);
    }

    private async Task HandleSave()
    {
        // Runs the DataAnnotations rules on the request. If the EditContext is null or validation
        // fails, nothing is sent and the buttons keep their state.
        if (_editForm.EditContext?.Validate() ?? false)
        {
            _disableButtons = true;

            // The lambda is passed as the failure callback and opens the error banner. The
            // returned bool alone decides whether the success path runs.
            if (await _accountService.AccountDetailUpdate(_accountDetailUpdateRequest, async _ =>
            {
                await _bannerService.Open(_localizer["Error updating account details"].Value, Evberel.ChannelPortal.Components.Client.BannerVariant.Error);
            }))
            {
                // The identity refresh comes first so that GetAccountDetails refills the fields
                // from user state read after the update.
                await _userService.RefreshIdentity();

                await GetAccountDetails();

                await _bannerService.Open(_localizer["Name successfully changed"].Value, Evberel.ChannelPortal.Components.Client.BannerVariant.Success);
            }

            // Reached on both success and failure, so the buttons are re-enabled either way.
            _disableButtons = false;
        }
    }


    /// <summary>
    /// Removes the subscription added in OnInitializedAsync, passing the same UpdateState handler.
    /// </summary>
    public void Dispose()
    {
        _globalServiceLayer.Unsubscribe(UpdateState, UserEvents.AuthReady);
    }
}
