/*
 * Renders a routed Blazor page that shows one trading entity's profile, lets permitted users edit
 * its name and email addresses, and lists its users with controls to enable, disable and re-role
 * them. On initialisation it subscribes to location changes, takes a snapshot of the user state,
 * checks view access and loads the entity through TradingEntityService inside an ActivityMonitor.
 * The monitor's Loaded fragment draws the page only after that load finishes. Rendering is built
 * by hand with RenderTreeBuilder; _tradingEntityInfo and _updateRequest are the shared state every
 * builder reads, and _isEditing switches the form between read-only and editable. Edits, status
 * toggles and role changes each call a service and then either patch _tradingEntityInfo in place
 * or reload it, and then show a banner.
 */
using Evberel.ChannelPortal.Client.Pages.BusinessProfile.Modals;
using Evberel.ChannelPortal.Client.Pages.BusinessProfile.Models;
using Evberel.ChannelPortal.Client.Services;
using Evberel.ChannelPortal.Client.State.Components;
using Evberel.ChannelPortal.Client.State.TradingEntity;
using Evberel.ChannelPortal.Client.State.User;
using Evberel.ChannelPortal.Client.Shared.ActivityMonitor;
using Evberel.ChannelPortal.Client.Shared.Layouts;
using Evberel.ChannelPortal.Components.Client;
using Evberel.ChannelPortal.Components.Shared;
using Evberel.ChannelPortal.ViewModel.Shared.Models;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Routing;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.Extensions.Localization;
using TraderX.Core.SEOModule.Shared.Helpers;
using TraderX.Core.Shared.Client.StateManagement;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Threading.Tasks;
using Evberel.ChannelPortal.Client.Shared.Helpers;
using Evberel.ChannelPortal.Client.Shared.Components.Atoms;
using Evberel.ChannelPortal.Client.Shared.Components.Molecules;
using TraderX.Core.SEOModule.Shared.Client;

namespace Evberel.ChannelPortal.Client.Pages.BusinessProfile
{
    /// <summary>
    /// The page is routed by the trading entity id in the path, limited to authenticated users by
    /// Authorize, and rendered inside MainLayout; its SEO hint scope matches the one given to
    /// SEORenderer in BuildRenderTree.
    /// </summary>
    [SEOHint("BusinessProfile")]
    [Layout(typeof(MainLayout))]

    [Route("/business-profile/{TradingEntityId}")]
    [Authorize]
    public class BusinessProfile : ComponentBase, IDisposable
    {
        /// <summary>
        /// SVG path markup for the disabled chip's icon; EditRolesIconMarkup is the same kind of
        /// markup for the roles edit button, and both are passed as raw markup strings to Chip and
        /// IconButton.
        /// </summary>
        private const string DisabledIconMarkup = "<path fill=\"currentColor\" d=\"M24 12a12 12 0 1 1-24 0 12 12 0 0 1 24 0ZM8.031 6.969a.751.751 0 1 0-1.062 1.062L10.939 12l-3.97 3.969a.75.75 0 1 0 1.062 1.062L12 13.061l3.969 3.97a.752.752 0 0 0 1.062-1.062L13.061 12l3.97-3.969a.753.753 0 0 0-.244-1.225.751.751 0 0 0-.818.163L12 10.939 8.031 6.97Z\"/>";
        private const string EditRolesIconMarkup = "<path fill=\"currentColor\" d=\"M11.429.571A11.418 11.418 0 0 0 0 12c0 6.32 5.109 11.429 11.429 11.429S22.857 18.32 22.857 12 17.75.571 11.43.571Zm3.542 5.795c.16 0 .32.057.458.183L16.88 8a.602.602 0 0 1 0 .891l-1.143 1.143-2.343-2.343 1.143-1.142a.579.579 0 0 1 .434-.183ZM12.72 8.354l2.354 2.355-6.925 6.925H5.794V15.28l6.926-6.926Z\"/>";

        /// <summary>
        /// These services are filled by dependency injection before OnInitializedAsync runs, so
        /// every lifecycle and handler method can use them.
        /// </summary>
        [Inject] private BreadcrumbsHandler _breadcrumbsHandler { get; set; }
        [Inject] private UserService _userService { get; set; }
        [Inject] private NavigationManager _navigationManager { get; set; }
        [Inject] private TradingEntityService _tradingEntityService { get; set; }
        [Inject] private IEvberelModalService _modalService { get; set; }
        [Inject] private IEvberelBannerService _bannerService { get; set; }
        [Inject] IStringLocalizer<BusinessProfile> _localizer { get; set; }

        /// <summary>
        /// Bound from the route segment; every permission check compares it with the acting trading
        /// entity's Id, and it is the id sent with loads and updates.
        /// </summary>
        [Parameter] public string TradingEntityId { get; set; }

        /// <summary>
        /// Looked up through the localizer each time it is read, so the breadcrumb label and both
        /// titles use the same localised text.
        /// </summary>
        private string _pageTitle => _localizer["Business Profile"];

        /// <summary>
        /// Tracks InitialisePage; ChannelPortalActivityStatusView renders BuildLoadedContent only
        /// once the monitored task has finished.
        /// </summary>
        private ActivityMonitor _activityMonitor = new ActivityMonitor();
        /// <summary>
        /// Snapshot taken once in OnInitializedAsync; the render-time permission checks read it,
        /// while CanViewPage asks the service again.
        /// </summary>
        private UserState _userState;
        /// <summary>
        /// Breadcrumb trail from BreadcrumbsHandler, read back in OnParametersSet after this page's
        /// entry is added.
        /// </summary>
        private List<KeyValuePair<string, string>> _items { get; set; }
        /// <summary>
        /// Form model for the EditForm, rebuilt from _tradingEntityInfo on load, Edit and
        /// CancelEdit, and written to by the inputs while editing; handing EditForm a new Model
        /// instance makes it create a fresh EditContext, which drops earlier validation messages.
        /// </summary>
        private TradingEntityUpdateRequest _updateRequest = new TradingEntityUpdateRequest();

        private bool _isEditing;
        private TradingEntityInfo _tradingEntityInfo;
        /// <summary>
        /// Assigned by the component reference capture in BuildLoadedContent, so it stays null
        /// until the loaded content has rendered once; OnParametersSet calls it with ?. for that
        /// reason.
        /// </summary>
        private NavigationContentSetter _navigationContentSetter;

        /// <summary>
        /// Sequence numbers are fixed literals spread across the builder methods, with each
        /// position keeping its own number, because Blazor's diff pairs old and new frames by
        /// sequence; new frames should take unused numbers rather than renumbering existing ones.
        /// </summary>
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenComponent<SEORenderer>(0);
            builder.AddAttribute(1, "Scope", "BusinessProfile");
            builder.CloseComponent();

            builder.OpenComponent<PageTitle>(3);
            builder.AddAttribute(4, "ChildContent", (RenderFragment)(titleBuilder => titleBuilder.AddContent(5, ChannelPortalExtensions.AdjustTitle(_pageTitle))));
            builder.CloseComponent();

            builder.OpenComponent<ChannelPortalActivityStatusView>(7);
            builder.AddAttribute(8, "Monitor", _activityMonitor);
            // The method group becomes a RenderFragment, so the loaded content is built only when
            // the status view chooses to render it.
            builder.AddAttribute(9, "Loaded", (RenderFragment)BuildLoadedContent);
            builder.CloseComponent();
        }

        private void BuildLoadedContent(RenderTreeBuilder builder)
        {
            builder.OpenComponent<UserStateView>(10);
            builder.AddAttribute(11, "ChildContent", (RenderFragment<UserState>)(state => navigationBuilder =>
            {
                navigationBuilder.OpenComponent<NavigationContentSetter>(12);
                navigationBuilder.AddAttribute(13, "ChildContent", (RenderFragment)BuildNavigationContent);
                // Keeps the setter instance so Edit, CancelEdit and OnParametersSet can ask it to
                // rebuild the breadcrumbs and the navigation action.
                navigationBuilder.AddComponentReferenceCapture(23, setter => _navigationContentSetter = (NavigationContentSetter)setter);
                navigationBuilder.CloseComponent();
            }));
            builder.CloseComponent();

            builder.OpenComponent<ChannelPortalPageTitle>(25);
            builder.AddAttribute(26, "Title", _pageTitle);
            builder.CloseComponent();

            builder.OpenComponent<ChannelPortalPageContent>(28);
            builder.AddAttribute(29, "ChildContent", (RenderFragment)BuildPageContent);
            builder.CloseComponent();
        }

        private void BuildNavigationContent(RenderTreeBuilder builder)
        {
            builder.OpenComponent<Breadcrumbs>(14);
            builder.AddAttribute(15, "Items", _items);
            builder.CloseComponent();

            builder.OpenComponent<NavigationAction>(17);
            builder.AddAttribute(18, "Actions", (RenderFragment)(actionsBuilder =>
            {
                // Register User appears only for users who may manage this entity's users, the
                // same rule that shows the status buttons and role edit icons in the table.
                if (HasManageUserPermissions(_userState))
                {
                    actionsBuilder.OpenComponent<Button>(19);
                    actionsBuilder.AddAttribute(20, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, NavigateToRegisterUser));
                    actionsBuilder.AddAttribute(21, "ChildContent", (RenderFragment)(labelBuilder => labelBuilder.AddContent(22, _localizer["Register User"].Value)));
                    actionsBuilder.CloseComponent();
                }
            }));
            builder.CloseComponent();
        }

        private void BuildPageContent(RenderTreeBuilder builder)
        {
            builder.OpenElement(30, "div");
            builder.AddAttribute(31, "class", "d-flex justify-content-between");

            builder.OpenComponent<Text>(32);
            builder.AddAttribute(33, "Typography", Typography.H5);
            builder.AddAttribute(34, "ChildContent", (RenderFragment)(textBuilder => textBuilder.AddContent(35, _localizer["Profile Details"].Value)));
            builder.CloseComponent();

            // This content is built inside ChannelPortalActivityStatusView's Loaded fragment, which
            // renders after the monitored load; _tradingEntityInfo is still null there when the
            // access check or the lookup failed and the page is on its way to /not-found.
            if (_tradingEntityInfo?.IsTradingEntityDisabled == true)
            {
                builder.OpenComponent<Chip>(36);
                builder.AddAttribute(37, "Icon", DisabledIconMarkup);
                builder.AddAttribute(38, "DisplayValue", _localizer["Disabled"].Value.ToUpper());
                builder.AddAttribute(39, "Status", ChipStatus.Disabled);
                builder.CloseComponent();
            }

            // The button row is drawn only with edit permission; in edit mode Cancel and Save take
            // the place of Edit, and the inputs' Readonly flag follows the same _isEditing value.
            if (HasEditPermissions(_userState))
            {
                builder.OpenElement(40, "div");
                builder.AddAttribute(41, "class", "p-2 d-flex justify-content-end gap-3");
                if (_isEditing)
                {
                    builder.OpenComponent<Button>(42);
                    builder.AddAttribute(43, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, CancelEdit));
                    builder.AddAttribute(44, "Size", ButtonSize.Medium);
                    builder.AddAttribute(45, "Variant", Variant.Tertiary);
                    builder.AddAttribute(46, "ChildContent", (RenderFragment)(labelBuilder => labelBuilder.AddContent(47, _localizer["Cancel"].Value)));
                    builder.CloseComponent();

                    builder.OpenComponent<Button>(49);
                    builder.AddAttribute(50, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, UpdateTradingEntityInfo));
                    builder.AddAttribute(51, "Size", ButtonSize.Medium);
                    builder.AddAttribute(52, "Variant", Variant.Primary);
                    builder.AddAttribute(53, "ChildContent", (RenderFragment)(labelBuilder => labelBuilder.AddContent(54, _localizer["Save"].Value)));
                    builder.CloseComponent();
                }
                else
                {
                    builder.OpenComponent<Button>(55);
                    builder.AddAttribute(56, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, Edit));
                    builder.AddAttribute(57, "Size", ButtonSize.Medium);
                    builder.AddAttribute(58, "Variant", Variant.Primary);
                    builder.AddAttribute(59, "ChildContent", (RenderFragment)(labelBuilder => labelBuilder.AddContent(60, _localizer["Edit"].Value)));
                    builder.CloseComponent();
                }
                builder.CloseElement();
            }
            builder.CloseElement();

            builder.OpenComponent<EditForm>(62);
            builder.AddAttribute(63, "Model", _updateRequest);
            // BuildFormFields binds straight to _updateRequest through AddTextInput, and the
            // DataAnnotationsValidator it adds validates that same model.
            builder.AddAttribute(64, "ChildContent", (RenderFragment<EditContext>)(editContext => BuildFormFields));
            builder.CloseComponent();

            // The Users heading and table are skipped when the list is null or empty, so
            // BuildUsersTable can read Users without a null check.
            if (_tradingEntityInfo?.Users != null && _tradingEntityInfo.Users.Any())
            {
                builder.OpenElement(103, "div");
                builder.AddAttribute(104, "class", "mt-3");

                builder.OpenComponent<Text>(105);
                builder.AddAttribute(106, "Typography", Typography.H5);
                builder.AddAttribute(107, "ChildContent", (RenderFragment)(textBuilder => textBuilder.AddContent(108, _localizer["Users"].Value)));
                builder.CloseComponent();

                builder.OpenComponent<UserStateView>(110);
                builder.AddAttribute(111, "ChildContent", (RenderFragment<UserState>)(userState => tableBuilder => BuildUsersTable(tableBuilder, userState)));
                builder.CloseComponent();

                builder.CloseElement();
            }
        }

        private void BuildFormFields(RenderTreeBuilder builder)
        {
            builder.OpenComponent<DataAnnotationsValidator>(65);
            builder.CloseComponent();

            builder.OpenElement(67, "div");
            builder.AddAttribute(68, "class", "d-flex justify-content-between gap-3");
            builder.OpenElement(69, "div");
            builder.AddAttribute(70, "class", "w-100");
            // Each AddTextInput call uses eight sequence numbers starting at the one given: 71–78,
            // 82–89 and 95–102, which fit between the literals 80, 91 and 103 around them.
            AddTextInput(builder, 71, () => _updateRequest.Name, _localizer["Name"], _localizer["Name"], _updateRequest.Name, value => _updateRequest.Name = value);
            builder.CloseElement();
            builder.OpenElement(80, "div");
            builder.AddAttribute(81, "class", "w-100");
            AddTextInput(builder, 82, () => _updateRequest.EmailAddress, _localizer["Email"], _localizer["Email"], _updateRequest.EmailAddress, value => _updateRequest.EmailAddress = value);
            builder.CloseElement();
            builder.CloseElement();

            builder.OpenElement(91, "div");
            builder.AddAttribute(92, "class", "d-flex justify-content-between");
            builder.OpenElement(93, "div");
            builder.AddAttribute(94, "class", "w-100");
            AddTextInput(builder, 95, () => _updateRequest.AdditionalEmails, _localizer["Additional Emails (Comma separated)"], _localizer["Additional Emails"], _updateRequest.AdditionalEmails, value => _updateRequest.AdditionalEmails = value);
            builder.CloseElement();
            builder.CloseElement();
        }

        /// <summary>
        /// Passes the same field expression as both ValidateFor and ValueExpression, so the input
        /// and its validation refer to the same model property. Readonly is true whenever the page
        /// is not in edit mode, and ValueChanged writes the typed text back through the given
        /// setter.
        /// </summary>
        private void AddTextInput(RenderTreeBuilder builder, int sequence, Expression<Func<string>> field, string displayName, string placeholder, string value, Action<string> valueChanged)
        {
            builder.OpenComponent<TextInput>(sequence);
            builder.AddAttribute(sequence + 1, "ValidateFor", field);
            builder.AddAttribute(sequence + 2, "DisplayName", displayName);
            builder.AddAttribute(sequence + 3, "Placeholder", placeholder);
            builder.AddAttribute(sequence + 4, "Readonly", !_isEditing);
            builder.AddAttribute(sequence + 5, "Value", value);
            builder.AddAttribute(sequence + 6, "ValueChanged", EventCallback.Factory.Create(this, valueChanged));
            builder.AddAttribute(sequence + 7, "ValueExpression", field);
            builder.CloseComponent();
        }

        private void BuildUsersTable(RenderTreeBuilder builder, UserState userState)
        {
            builder.OpenComponent<SimpleTable<TradingEntityUser>>(112);
            builder.AddAttribute(113, "Items", _tradingEntityInfo.Users);
            // Show takes the comma-separated column names built by GetShowColumns.
            builder.AddAttribute(114, "Show", GetShowColumns(userState));
            builder.AddAttribute(115, "ChildContent", (RenderFragment)(columnsBuilder =>
            {
                columnsBuilder.OpenComponent<SimpleTableColumn<TradingEntityUser>>(116);
                columnsBuilder.AddAttribute(117, "Name", "Status");
                columnsBuilder.AddAttribute(118, "DisplayName", _localizer["Status"].Value);
                columnsBuilder.AddAttribute(119, "ChildContent", (RenderFragment<TradingEntityUser>)(user => cellBuilder => BuildStatusCell(cellBuilder, user)));
                columnsBuilder.CloseComponent();

                columnsBuilder.OpenComponent<SimpleTableColumn<TradingEntityUser>>(135);
                columnsBuilder.AddAttribute(136, "Name", "RoleIds");
                columnsBuilder.AddAttribute(137, "DisplayName", _localizer["Roles"].Value);
                columnsBuilder.AddAttribute(138, "ChildContent", (RenderFragment<TradingEntityUser>)(user => cellBuilder => BuildRolesCell(cellBuilder, user)));
                // RoleIds is a list, which can't be compared, so this column can't be sorted.
                columnsBuilder.AddAttribute(149, "DisableSort", true);
                columnsBuilder.CloseComponent();
            }));
            builder.CloseComponent();
        }

        /// <summary>
        /// Managers get a toggle button. For Status "Active" it is outlined and labelled Disable;
        /// for any other status it is filled and labelled Enable. Everyone else sees the status as
        /// plain text.
        /// </summary>
        private void BuildStatusCell(RenderTreeBuilder builder, TradingEntityUser user)
        {
            if (HasManageUserPermissions(_userState))
            {
                builder.OpenElement(120, "div");
                builder.AddAttribute(121, "class", "align-content-center py-2");
                builder.OpenComponent<Button>(122);
                builder.AddAttribute(123, "Size", ButtonSize.Medium);
                builder.AddAttribute(124, "Variant", Variant.Primary);
                builder.AddAttribute(125, "Outlined", user.Status == "Active");
                // The lambda captures the row's user, so each button toggles only its own row.
                builder.AddAttribute(126, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, _ => ToggleStatus(user)));
                builder.AddAttribute(127, "ChildContent", (RenderFragment)(labelBuilder => labelBuilder.AddContent(128, GetStatusChangeButtonName(user))));
                builder.CloseComponent();
                builder.CloseElement();
                return;
            }

            builder.OpenElement(129, "div");
            builder.AddAttribute(130, "class", "align-content-center py-2");
            builder.OpenComponent<Text>(131);
            builder.AddAttribute(132, "ChildContent", (RenderFragment)(textBuilder => textBuilder.AddContent(133, user.Status)));
            builder.CloseComponent();
            builder.CloseElement();
        }

        private void BuildRolesCell(RenderTreeBuilder builder, TradingEntityUser user)
        {
            builder.OpenElement(139, "div");
            builder.AddAttribute(140, "class", "d-flex");
            if (HasManageUserPermissions(_userState))
            {
                builder.OpenComponent<IconButton>(141);
                builder.AddAttribute(142, "Markup", EditRolesIconMarkup);
                // The edit icon opens the roles modal for this row's user; without manage rights
                // only the role names are shown.
                builder.AddAttribute(143, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, () => ManagePermissions(user)));
                builder.CloseComponent();
            }
            builder.OpenComponent<Text>(144);
            builder.AddAttribute(145, "Class", "ms-2");
            builder.AddAttribute(146, "DisableMargin", true);
            builder.AddAttribute(147, "ChildContent", (RenderFragment)(textBuilder => textBuilder.AddContent(148, GetRoleNamesDisplay(user.RoleIds))));
            builder.CloseComponent();
            builder.CloseElement();
        }

        /// <summary>
        /// Subscribes before loading so URL changes during the load are also handled, and Dispose
        /// removes the handler. RunTask is awaited, so base initialisation runs after the entity
        /// has loaded or the redirect has been issued.
        /// </summary>
        protected override async Task OnInitializedAsync()
        {
            _navigationManager.LocationChanged += HandleLocationChanged;
            _userState = _userService.GetState();
            await _activityMonitor.RunTask(InitialisePage());
            await base.OnInitializedAsync();
        }

        protected override void OnParametersSet()
        {
            // Runs on every parameter set, including a new TradingEntityId on the same component
            // instance. It adds this page's title and current URI to the breadcrumbs before
            // reading the list back.
            _breadcrumbsHandler.Add(new KeyValuePair<string, string>(_pageTitle, _navigationManager.Uri));
            _items = _breadcrumbsHandler.List();
            // Null before the first loaded render; after that it makes the navigation area pick up
            // the new breadcrumb list.
            _navigationContentSetter?.RefreshContent();
            base.OnParametersSet();
        }

        /// <summary>
        /// When the acting entity may not view this one, it navigates to /not-found without a full
        /// reload and without replacing the history entry, and skips the load, so
        /// _tradingEntityInfo stays null.
        /// </summary>
        private async Task InitialisePage()
        {
            // User must trade with the trading entity or must be a seller.
            if (!CanViewPage())
            {
                _navigationManager.NavigateTo("/not-found", false, false);
                return;
            }

            await LoadTradingEntityInfo();
        }

        private async Task UpdateTradingEntityInfo()
        {
            // The id is set from the route on every save, because Edit and CancelEdit build
            // requests without it.
            _updateRequest.TradingEntityId = TradingEntityId;
            // The error callback joins the returned messages with ". "; for example, errors "Name
            // is required" and "Email is invalid" appear in the banner as "Name is required. Email
            // is invalid".
            var updatedInfo = await _tradingEntityService.UpdateTradingEntity(_updateRequest, async errors => 
            {
                await _bannerService.Open(_localizer["Error updating trading entity details. {0}", string.Join(". ", errors.Errors)].Value, BannerVariant.Error);
            });

            // Only the three editable fields are copied into the displayed info. CancelEdit then
            // rebuilds _updateRequest from these saved values and leaves edit mode.
            if (updatedInfo is not null)
            {
                _tradingEntityInfo.Name = updatedInfo.Name;
                _tradingEntityInfo.EmailAddress = updatedInfo.EmailAddress;
                _tradingEntityInfo.AdditionalEmails = updatedInfo.AdditionalEmails;
                CancelEdit();
                // The banner's task ends only when the banner closes, so the page leaves edit mode now.
                StateHasChanged();
                await _bannerService.Open(_localizer["Trading entity details successfully updated."].Value, BannerVariant.Success);
            }
        }

        private void Edit()
        {
            // Starts editing from a fresh copy of the current saved values, so changes left over
            // from an earlier edit don't reappear.
            _updateRequest = new TradingEntityUpdateRequest()
            {
                EmailAddress = _tradingEntityInfo?.EmailAddress,
                Name = _tradingEntityInfo?.Name,
                AdditionalEmails = _tradingEntityInfo?.AdditionalEmails
            };
            _isEditing = true;
            // Rebuilds the navigation content held by the captured setter.
            _navigationContentSetter.RefreshContent();
        }
        private void CancelEdit()
        {
            // Discards typed changes by replacing the form model with the current saved values
            // before leaving edit mode.
            _updateRequest = new TradingEntityUpdateRequest()
            {
                EmailAddress = _tradingEntityInfo?.EmailAddress,
                Name = _tradingEntityInfo?.Name,
                AdditionalEmails = _tradingEntityInfo?.AdditionalEmails
            };
            _isEditing = false;

            _navigationContentSetter.RefreshContent();
        }

        /// <summary>
        /// Viewing is allowed when the acting entity is this page's entity or is any seller; for
        /// example, a non-seller acting as entity A who opens B's profile is sent to /not-found.
        /// </summary>
        private bool CanViewPage()
        {
            var userState = _userService.GetState();
            return userState.ActingTradingEntity.Id == TradingEntityId
                || userState.ActingTradingEntity.IsSeller;
        }

        /// <summary>
        /// Edit rights come from the own profile with BusinessAccountPermissions.CanManage, or from
        /// another entity's profile when acting as a seller with
        /// TradingEntityPermissions.CanManage. A seller on its own profile therefore needs the
        /// business account permission, because IsUserManagerForSeller requires a different id.
        /// </summary>
        private bool HasEditPermissions(UserState userState)
        {
            return (userState.ActingTradingEntity.Id == TradingEntityId 
                        && userState.ContainsPermission("Evberel.ChannelPortal.ApplicationModule.Security.BusinessAccountPermissions.CanManage"))
                || IsUserManagerForSeller(userState);
        }

        /// <summary>
        /// Same shape as HasEditPermissions but with CanManageUsers for the own-profile case; it
        /// gates Register User, the status toggles and role editing.
        /// </summary>
        private bool HasManageUserPermissions(UserState userState)
        {
            return (userState.ActingTradingEntity.Id == TradingEntityId
                        && userState.ContainsPermission("Evberel.ChannelPortal.ApplicationModule.Security.BusinessAccountPermissions.CanManageUsers"))
                || IsUserManagerForSeller(userState);
        }

        /// <summary>
        /// True only when acting as a seller on another entity's profile with trading-entity manage
        /// permission, and it grants both edit and user-management rights.
        /// </summary>
        private bool IsUserManagerForSeller(UserState userState)
        {
            return userState.ActingTradingEntity.Id != TradingEntityId
                && userState.ActingTradingEntity.IsSeller
                && userState.ContainsPermission("Evberel.ChannelPortal.ApplicationModule.Security.TradingEntityPermissions.CanManage");
        }

        /// <summary>
        /// Reloads the entity on every location change, then reorders Users in memory by the
        /// property named by the URL's sort column. "Asc" sorts ascending and any other direction
        /// sorts descending, so column LastName with direction "Desc" orders users by LastName from
        /// Z to A. A name that matches no public property leaves the order the service returned.
        /// </summary>
        async void HandleLocationChanged(object sender, LocationChangedEventArgs args)
        {
            var (_, _, sortColumnField, sortDirection) = _navigationManager.GetSearchParametersFromUrl();

            // Values are read from each user by reflection, so the property's values must be
            // comparable for the ordering to work, which is why the RoleIds column has sorting
            // disabled.
            var propertyInfo = typeof(TradingEntityUser).GetProperty(sortColumnField);
            await LoadTradingEntityInfo();
            
            if (propertyInfo is not null)
            {
                var sortedUsers = sortDirection == "Asc"
                    ? _tradingEntityInfo.Users.OrderBy(u => propertyInfo.GetValue(u))
                    : _tradingEntityInfo.Users.OrderByDescending(u => propertyInfo.GetValue(u));
                _tradingEntityInfo.Users = sortedUsers.ToList();
            }
            // Called explicitly because this runs from a NavigationManager event rather than a UI
            // event callback, so Blazor doesn't re-render on its own.
            StateHasChanged();
        }

        /// <summary>
        /// Returns every public property name of TradingEntityUser except UserId, joined by commas
        /// in reflection order; for properties UserId, FirstName and Status the result is
        /// "FirstName,Status".
        /// </summary>
        private string GetShowColumns(UserState userState)
        {
            var properties = typeof(TradingEntityUser).GetProperties().Select(p => p.Name).Where(name => name != nameof(TradingEntityUser.UserId)).ToList();
            return string.Join(',', properties);
        }

        /// <summary>
        /// Opens the roles modal with the user's admin flag, role ids and the entity's available
        /// roles. Only a result that is not cancelled and is a
        /// ManageTradingEntityRolesModalResponse is sent to the service. On success the same user
        /// object held in _tradingEntityInfo.Users is updated in place; otherwise an error banner
        /// opens.
        /// </summary>
        private async void ManagePermissions(TradingEntityUser user)
        {
            string userFullName = $"{user.FirstName} {user.LastName}";
            var modalResult = await _modalService.Open(new ModalRequest(typeof(ManageTradingEntityRolesModal),
                _localizer["Manage Roles for {0}", userFullName].Value,
                showCloseButton: true,
                dismissable: true,
                parameters: new Dictionary<string, object>
                {
                    { nameof(ManageTradingEntityRolesModal.CurrentUserIsAdmin) , user.IsAdmin },
                    { nameof(ManageTradingEntityRolesModal.CurrentUserRoles) , user.RoleIds },
                    {  nameof(ManageTradingEntityRolesModal.AvailableRoles), _tradingEntityInfo.AvailableRoles },
                }));

            if (!modalResult.Cancelled)
            {
                if (modalResult.Result is ManageTradingEntityRolesModalResponse modalResponse)
                {
                    if (await _tradingEntityService.UpdateUserRoleInfo(user.UserId, TradingEntityId, modalResponse.RoleIds, modalResponse.IsAdmin))
                    {
                        // Update infomation
                        user.IsAdmin = modalResponse.IsAdmin;
                        user.RoleIds = modalResponse.RoleIds;
                        // Rendered before the banner is awaited, so the new roles show at once.
                        StateHasChanged();
                        await _bannerService.Open(_localizer["Successfully updated roles for {0}", userFullName], BannerVariant.Success);
                    }
                    else
                    {
                        await _bannerService.Open(_localizer["Could not update roles for {0}", userFullName], BannerVariant.Error);
                    }
                }
            }
        }

        /// <summary>
        /// The error callback sends the user to /not-found, and a null result keeps the previous
        /// info and form model. A loaded result replaces both, so values typed into the form are
        /// overwritten by server data while _isEditing stays as it was.
        /// </summary>
        private async Task LoadTradingEntityInfo()
        {
            var tradingEntityInfo = await _tradingEntityService.GetTradingEntityById(TradingEntityId, e =>
            {
                _navigationManager.NavigateTo("/not-found", false, false);
                return Task.CompletedTask;
            });

            if (tradingEntityInfo is not null)
            {
                _tradingEntityInfo = tradingEntityInfo;

                _updateRequest = new TradingEntityUpdateRequest()
                {
                    EmailAddress = _tradingEntityInfo?.EmailAddress,
                    Name = _tradingEntityInfo?.Name,
                    AdditionalEmails = _tradingEntityInfo?.AdditionalEmails
                };

            }
        }

        private string GetRoleNamesDisplay(List<string> roleIds)
        {
            // A null or empty role list is shown as the localised "No Roles".
            if (roleIds == null || !roleIds.Any())
            {
                return _localizer["No Roles"];
            }

            // Each id maps to the display name of the matching available role, falling back to the
            // id itself, and is then localised; ids r1 and r9, where only r1 is known as Admin,
            // give the localised forms of "Admin" and "r9" joined by ", ".
            return string.Join(", ", roleIds.Select(r => _localizer[_tradingEntityInfo.AvailableRoles.FirstOrDefault(ar => ar.RoleId == r)?.DisplayName ?? r]));
        }

        public void Dispose()
        {
            // Removes the handler added in OnInitializedAsync, so NavigationManager stops calling
            // into this component after it leaves the page.
            _navigationManager.LocationChanged -= HandleLocationChanged;
        }

        private async Task NavigateToRegisterUser()
        {
            // Builds the path from the loaded entity's Id rather than the route value; the button
            // only renders inside the loaded content.
            _navigationManager.NavigateTo($"/business-profile/{_tradingEntityInfo.Id}/register", false, false);
        }

        /// <summary>
        /// Requests the opposite of the current state: Status "Active" sends Enable false and any
        /// other status sends Enable true. The entity is then reloaded so the table shows the new
        /// status from the server.
        /// </summary>
        private async Task ToggleStatus(TradingEntityUser context)
        {
            await _userService.ToggleUserStatus(new TradingEntityUserStatusChangeRequest() { Enable = context.Status != "Active", UserId = context.UserId });
            await LoadTradingEntityInfo();
        }

        private string GetStatusChangeButtonName(TradingEntityUser context)
        {
            // The label matches the toggle's effect: Disable for an active user and Enable for any
            // other status.
            return context.Status == "Active" ? _localizer["Disable"] : _localizer["Enable"];
        }
    }
}
