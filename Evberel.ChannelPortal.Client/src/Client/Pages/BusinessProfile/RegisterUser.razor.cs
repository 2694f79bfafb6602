/*
 * Renders a page for registering a new user under the trading entity named in the URL, and submits
 * that user through the user service. The render tree is built by hand in BuildRenderTree rather
 * than from markup. OnInitializedAsync records a breadcrumb, wraps the shared _createRequest
 * object in an EditContext, and copies the route id into the request. The first render then binds
 * three text inputs to that request. When Register is clicked, RegisterChannelPortalUser validates
 * through the same EditContext and sends the request. On success, the service callback shows a
 * banner and navigates back to the business profile.
 */
using Evberel.ChannelPortal.Client.Services;
using Evberel.ChannelPortal.Client.Shared.Components.Atoms;
using Evberel.ChannelPortal.Client.Shared.Helpers;
using Evberel.ChannelPortal.Client.Shared.Layouts;
using Evberel.ChannelPortal.Client.State.User;
using Evberel.ChannelPortal.Components.Client;
using Evberel.ChannelPortal.Components.Shared;
using Evberel.ChannelPortal.ViewModel.Shared.Models;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.Extensions.Localization;
using System.Linq.Expressions;
using TraderX.Core.Essentials.Client.Components;
using TraderX.Core.Shared.Client.StateManagement;

namespace Evberel.ChannelPortal.Client.Pages.BusinessProfile;

/// <summary>
/// The route segment binds to TradingEntityId as a plain string. The template has no constraint, so
/// any text in that position reaches the request unchanged.
/// </summary>
[Layout(typeof(MainLayout))]
[Route("/business-profile/{TradingEntityId}/register")]
public class RegisterUser : ComponentBase
{
    [Parameter]
    public string TradingEntityId { get; set; }

    [Inject]
    private BreadcrumbsHandler _breadcrumbsHandler { get; set; }

    [Inject]
    private IEvberelBannerService _bannerService { get; set; }

    [Inject]
    private NavigationManager _navigationManager { get; set; }

    [Inject]
    private UserService _userService { get; set;}

    [Inject]
    private IStringLocalizer<RegisterUser> _localizer { get; set; }

    /// <summary>
    /// Looked up through the localizer on every read. The same text serves as the browser title,
    /// the heading and the breadcrumb label.
    /// </summary>
    private string _pageTitle => _localizer["Register User"];
    /// <summary>
    /// Null until OnInitializedAsync fills it. That method has no await before the assignment, so
    /// the value is set before the first render passes it to Breadcrumbs.
    /// </summary>
    private List<KeyValuePair<string, string>> _items;
    /// <summary>
    /// The inputs write into this instance, and the EditContext is built over it. Validation
    /// therefore sees the typed values only while both refer to the same object.
    /// </summary>
    private TradingEntityUserCreateRequest _createRequest = new();
    /// <summary>
    /// The same monitor instance goes to ActivityStatusView and to the RunTask call, which ties the
    /// loading bar to the registration request.
    /// </summary>
    private ActivityMonitor _activityMonitor = new();

    /// <summary>
    /// Sequence numbers are fixed literals so Blazor's diff can match frames between renders. Keep
    /// each number tied to its source position when editing, and don't compute them.
    /// </summary>
    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenComponent<PageTitle>(0);
        builder.AddAttribute(1, "ChildContent", (RenderFragment)(titleBuilder =>
            titleBuilder.AddContent(2, ChannelPortalExtensions.AdjustTitle(_pageTitle))));
        builder.CloseComponent();

        builder.OpenComponent<NavigationContentSetter>(4);
        builder.AddAttribute(5, "ChildContent", (RenderFragment)(navigationBuilder =>
        {
            navigationBuilder.OpenComponent<Breadcrumbs>(6);
            navigationBuilder.AddAttribute(7, "Items", _items);
            navigationBuilder.CloseComponent();
        }));
        // Stores the rendered NavigationContentSetter instance once Blazor has created it, so the
        // field is null before the first render.
        builder.AddComponentReferenceCapture(8, value => _navigationContentSetter = (NavigationContentSetter)value);
        builder.CloseComponent();

        builder.OpenComponent<ChannelPortalPageTitle>(10);
        builder.AddAttribute(11, "Title", _pageTitle);
        builder.CloseComponent();

        builder.OpenComponent<ChannelPortalPageContent>(13);
        builder.AddAttribute(14, "ChildContent", (RenderFragment)(contentBuilder =>
        {
            contentBuilder.OpenElement(15, "div");
            contentBuilder.AddAttribute(16, "class", "d-flex flex-column gap-2");

            contentBuilder.OpenComponent<Text>(17);
            contentBuilder.AddAttribute(18, "Typography", Typography.Heading4);
            contentBuilder.AddAttribute(19, "ChildContent", (RenderFragment)(textBuilder =>
                textBuilder.AddContent(20, _localizer["User Details"].Value)));
            contentBuilder.CloseComponent();

            contentBuilder.OpenComponent<ActivityStatusView>(22);
            contentBuilder.AddAttribute(23, "Monitor", _activityMonitor);
            contentBuilder.AddAttribute(24, "Loading", (RenderFragment)(loadingBuilder =>
            {
                loadingBuilder.OpenComponent<LoadingBar>(25);
                loadingBuilder.CloseComponent();
            }));
            contentBuilder.CloseComponent();

            contentBuilder.OpenComponent<EditForm>(27);
            // EditForm needs a non-null EditContext. OnInitializedAsync sets it synchronously, so
            // it is ready before this line first runs.
            contentBuilder.AddAttribute(28, "EditContext", _editContext);
            contentBuilder.AddAttribute(29, "ChildContent", (RenderFragment<EditContext>)(context => formBuilder =>
            {
                formBuilder.OpenComponent<DataAnnotationsValidator>(30);
                formBuilder.CloseComponent();

                formBuilder.OpenElement(32, "div");
                formBuilder.AddAttribute(33, "class", "d-flex gap-3");

                formBuilder.OpenElement(34, "div");
                formBuilder.AddAttribute(35, "class", "w-100");
                formBuilder.OpenComponent<TextInput>(36);
                // Value, ValueChanged and ValueExpression together give the hand-written form of
                // @bind-Value. ValueExpression names the model field that validation messages are
                // keyed to.
                formBuilder.AddAttribute(37, "ValidateFor", (Expression<Func<string>>)(() => _createRequest.FirstName));
                formBuilder.AddAttribute(38, "DisplayName", _localizer["First Name"].Value);
                formBuilder.AddAttribute(39, "Placeholder", _localizer["First Name"].Value);
                formBuilder.AddAttribute(40, "Value", _createRequest.FirstName);
                // The callback is created with this page as receiver, so the page re-renders after
                // each change and the next Value reflects what was typed.
                formBuilder.AddAttribute(41, "ValueChanged", EventCallback.Factory.Create<string>(this, value => _createRequest.FirstName = value));
                formBuilder.AddAttribute(42, "ValueExpression", (Expression<Func<string>>)(() => _createRequest.FirstName));
                formBuilder.CloseComponent();
                formBuilder.CloseElement();

                formBuilder.OpenElement(44, "div");
                formBuilder.AddAttribute(45, "class", "w-100");
                formBuilder.OpenComponent<TextInput>(46);
                formBuilder.AddAttribute(47, "ValidateFor", (Expression<Func<string>>)(() => _createRequest.LastName));
                formBuilder.AddAttribute(48, "DisplayName", _localizer["Last Name"].Value);
                formBuilder.AddAttribute(49, "Placeholder", _localizer["Last Name"].Value);
                formBuilder.AddAttribute(50, "Value", _createRequest.LastName);
                formBuilder.AddAttribute(51, "ValueChanged", EventCallback.Factory.Create<string>(this, value => _createRequest.LastName = value));
                formBuilder.AddAttribute(52, "ValueExpression", (Expression<Func<string>>)(() => _createRequest.LastName));
                formBuilder.CloseComponent();
                formBuilder.CloseElement();

                formBuilder.CloseElement();

                formBuilder.OpenComponent<TextInput>(54);
                formBuilder.AddAttribute(55, "ValidateFor", (Expression<Func<string>>)(() => _createRequest.EmailAddress));
                formBuilder.AddAttribute(56, "DisplayName", _localizer["Email"].Value);
                formBuilder.AddAttribute(57, "Placeholder", _localizer["Email"].Value);
                formBuilder.AddAttribute(58, "Value", _createRequest.EmailAddress);
                formBuilder.AddAttribute(59, "ValueChanged", EventCallback.Factory.Create<string>(this, value => _createRequest.EmailAddress = value));
                formBuilder.AddAttribute(60, "ValueExpression", (Expression<Func<string>>)(() => _createRequest.EmailAddress));
                formBuilder.CloseComponent();

                formBuilder.OpenElement(62, "div");
                formBuilder.AddAttribute(63, "class", "d-flex justify-content-end");
                formBuilder.OpenComponent<Button>(64);
                formBuilder.AddAttribute(65, "Type", ButtonType.Primary);
                // Clicking runs validation and submission in code rather than through the form's
                // own submit.
                formBuilder.AddAttribute(66, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, RegisterChannelPortalUser));
                formBuilder.AddAttribute(67, "ChildContent", (RenderFragment)(buttonBuilder =>
                    buttonBuilder.AddContent(68, _localizer["Register"].Value)));
                formBuilder.CloseComponent();
                formBuilder.CloseElement();
            }));
            contentBuilder.CloseComponent();

            contentBuilder.CloseElement();
        }));
        builder.CloseComponent();
    }

    protected override async Task OnInitializedAsync()
    {
        // Adds this page's full absolute URI, including the trading entity id, as the target of
        // the new breadcrumb. Each initialization adds one entry.
        _breadcrumbsHandler.Add(new KeyValuePair<string, string>(_pageTitle, _navigationManager.Uri));
        _items = _breadcrumbsHandler.List();
        // Must run before the first render and wrap the same object the inputs update, or
        // validation would check stale data.
        _editContext = new EditContext(_createRequest);
        _createRequest.TradingEntityId = TradingEntityId;

        await base.OnInitializedAsync();
    }

    private async Task RegisterChannelPortalUser()
    {
        // Blazor reuses the component when only the route parameter changes, and
        // OnInitializedAsync does not run again then. Copying the id here keeps the request
        // matched to the current URL.
        _createRequest.TradingEntityId = TradingEntityId;

        // Validate raises the request handled by DataAnnotationsValidator and returns false when
        // any message exists. In that case the errors show under the inputs and nothing is sent.
        if(_editContext.Validate() is true)
        {
            // The service result (the back end's answer) replaces the request object, while the
            // EditContext still points at the object created in OnInitializedAsync. A refused
            // request gives null, and the typed values are kept. Navigation on success happens
            // inside the callback, before this assignment completes.
            _createRequest = await _activityMonitor.RunTask(_userService.RegisterUser(_createRequest, async _ =>
                await NavigateToBusinessProfile()
            )) ?? _createRequest;
        }
    }

    /// <summary>
    /// The banner call is awaited before navigating, so it is opened before the page changes.
    /// </summary>
    private async Task NavigateToBusinessProfile()
    {
        await _bannerService.Open(_localizer["Successfully created user."].Value);
        // The target route is built from the current TradingEntityId, which returns the user to
        // the profile they registered from.
        _navigationManager.NavigateTo(PageRoutes.GetBusinessProfileRoute(TradingEntityId));
    }

    private NavigationContentSetter _navigationContentSetter;
    /// <summary>
    /// Declared at the end but assigned in OnInitializedAsync. Both BuildRenderTree and
    /// RegisterChannelPortalUser rely on it being non-null from then on.
    /// </summary>
    private EditContext _editContext;
}
