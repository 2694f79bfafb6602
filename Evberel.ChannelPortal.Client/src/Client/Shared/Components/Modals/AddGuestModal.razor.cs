/*
 * Renders a modal form that collects a guest's primary-contact choice, first and last name, date
 * of birth, email and phone number, and hands the filled model back through the cascading
 * ModalInstance. OnInitializedAsync loads the portal guest configuration, picks the model (the
 * GuestDetails parameter or a fresh request), writes the configuration flags onto it and builds
 * _editContext over it; the render tree stays empty until then. On submit the EditForm validates
 * the model with data annotations, then calls HandleValidSubmit, which also requires the
 * date-of-birth check run by OnValidationRequested to have left no message. Dispose detaches that
 * handler.
 */
using System.Linq.Expressions;
using Evberel.ChannelPortal.Components.Client;
using Evberel.ChannelPortal.ViewModel.Shared.Models;
using Evberel.ChannelPortal.ViewModel.Shared.StateManagement.Services;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.Extensions.Localization;

namespace Evberel.ChannelPortal.Client.Shared.Components.Modals;

/// <summary>
/// Implements IDisposable to detach the validation handler from _editContext.
/// </summary>
public class AddGuestModal : ComponentBase, IDisposable
{
    #region Injected parameters

    [Inject] private IStringLocalizer<AddGuestModal> _localizer { get; set; } = default!;

    /// <summary>
    /// Supplies the portal's bootstrap info; only its guest configuration is read, once, during
    /// initialization.
    /// </summary>
    [Inject] private BootstrapService _bootstrapService { get; set; } = default!;

    #endregion

    #region Private fields

    /// <summary>
    /// Text shown under the date input; OnValidationRequested sets or clears it, and
    /// HandleValidSubmit closes the modal only while it is empty.
    /// </summary>
    private string dateValidationMessage = string.Empty;
    /// <summary>
    /// Starts over a throwaway request so the field is never null, letting Dispose run even if
    /// OnInitializedAsync has not finished; OnInitializedAsync replaces it.
    /// </summary>
    private EditContext _editContext = new EditContext(new CreateGuestDetailsRequest());
    /// <summary>
    /// Stays null until OnInitializedAsync assigns it, which is what the early return in
    /// BuildRenderTree tests.
    /// </summary>
    private CreateGuestDetailsRequest _guestBookingDetails;

    #endregion

    #region Parameters

    /// <summary>
    /// Cascaded modal handle: the Cancel button calls its Cancel, and HandleValidSubmit passes the
    /// finished model to its Close.
    /// </summary>
    [CascadingParameter]
    public ModalInstance Instance { get; set; } = default!;

    /// <summary>
    /// Optional model to edit; when set, the form writes directly into this same instance, not a
    /// copy.
    /// </summary>
    [Parameter] public CreateGuestDetailsRequest? GuestDetails { get; set; }

    #endregion

    #region Non parameter properties

    /// <summary>
    /// Binding target for the checkbox: reads the model's flag and funnels writes through
    /// HandlePrimaryContactSelected, so a null from the checkbox leaves the stored flag unchanged.
    /// </summary>
    private bool? _makePrimaryContactTrigger
    {
        get => _guestBookingDetails.MakePrimaryContact;
        set => HandlePrimaryContactSelected(value);
    }


    #endregion

    #region Rendering

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        // Sequence numbers in this builder must stay constant literals that are unique within each
        // fragment. The diffing relies on them to match frames between renders.
        // Nothing is drawn until OnInitializedAsync has set the model after the configuration load.
        if (_guestBookingDetails is null)
        {
            return;
        }
        // Passing Model instead of _editContext makes EditForm create its own EditContext;
        // DataAnnotationsValidator attaches to that one, while _editContext is a second context
        // over the same object used for the date check.
        builder.OpenComponent<EditForm>(0);
        builder.AddAttribute(1, "Model", _guestBookingDetails);
        // EditForm invokes this only after its own validation has succeeded.
        builder.AddAttribute(2, "OnValidSubmit", EventCallback.Factory.Create<EditContext>(this, HandleValidSubmit));
        builder.AddAttribute(3, "ChildContent", (RenderFragment<EditContext>)(context => formBuilder =>
        {
            formBuilder.OpenComponent<DataAnnotationsValidator>(4);
            formBuilder.CloseComponent();

            formBuilder.OpenElement(6, "div");
            formBuilder.AddAttribute(7, "class", "row");

            formBuilder.OpenElement(8, "div");
            formBuilder.AddAttribute(9, "class", "col-12");
            formBuilder.OpenComponent<Checkbox>(10);
            formBuilder.AddAttribute(11, "ValidateFor", (Expression<Func<bool?>>)(() => _makePrimaryContactTrigger));
            formBuilder.AddAttribute(12, "Value", _makePrimaryContactTrigger);
            formBuilder.AddAttribute(13, "ValueChanged", EventCallback.Factory.Create<bool?>(this, value => _makePrimaryContactTrigger = value));
            formBuilder.AddAttribute(14, "ValueExpression", (Expression<Func<bool?>>)(() => _makePrimaryContactTrigger));
            formBuilder.AddAttribute(15, "ChildContent", (RenderFragment)(contentBuilder =>
                contentBuilder.AddContent(16, _localizer["Make Primary Contact"].Value)));
            formBuilder.CloseComponent();
            formBuilder.CloseElement();

            formBuilder.OpenElement(18, "div");
            formBuilder.AddAttribute(19, "class", "col-12");
            formBuilder.OpenComponent<TextInput>(20);
            formBuilder.AddAttribute(21, "ValidateFor", (Expression<Func<string>>)(() => _guestBookingDetails.GuestFirstName));
            formBuilder.AddAttribute(22, "DisplayName", _localizer["First Name"].Value);
            formBuilder.AddAttribute(23, "Required", true);
            formBuilder.AddAttribute(24, "Value", _guestBookingDetails.GuestFirstName);
            formBuilder.AddAttribute(25, "ValueChanged", EventCallback.Factory.Create<string>(this, value => _guestBookingDetails.GuestFirstName = value));
            formBuilder.AddAttribute(26, "ValueExpression", (Expression<Func<string>>)(() => _guestBookingDetails.GuestFirstName));
            formBuilder.CloseComponent();

            formBuilder.OpenComponent<TextInput>(28);
            formBuilder.AddAttribute(29, "ValidateFor", (Expression<Func<string>>)(() => _guestBookingDetails.GuestLastName));
            formBuilder.AddAttribute(30, "DisplayName", _localizer["Last Name"].Value);
            formBuilder.AddAttribute(31, "Required", true);
            formBuilder.AddAttribute(32, "Value", _guestBookingDetails.GuestLastName);
            formBuilder.AddAttribute(33, "ValueChanged", EventCallback.Factory.Create<string>(this, value => _guestBookingDetails.GuestLastName = value));
            formBuilder.AddAttribute(34, "ValueExpression", (Expression<Func<string>>)(() => _guestBookingDetails.GuestLastName));
            formBuilder.CloseComponent();
            formBuilder.CloseElement();

            formBuilder.OpenElement(36, "div");
            formBuilder.AddAttribute(37, "class", "col-12");
            formBuilder.OpenComponent<DateInput<DateTime?>>(38);
            formBuilder.AddAttribute(39, "Value", _guestBookingDetails.DateOfBirth);
            // Computed from local time on every render, so the bound passed to DateInput is
            // today's date in yyyy-MM-dd form.
            formBuilder.AddAttribute(40, "MaxDate", DateTime.Now.ToString("yyyy-MM-dd"));
            formBuilder.AddAttribute(41, "ValueExpression", (Expression<Func<DateTime?>>)(() => _guestBookingDetails.DateOfBirth));
            formBuilder.AddAttribute(42, "ValueChanged", EventCallback.Factory.Create<DateTime?>(this, value =>
            {
                _guestBookingDetails.DateOfBirth = value;
                // Validating on every date change raises OnValidationRequested, so the future-date
                // message appears or clears at once instead of waiting for submit.
                _editContext.Validate();
            }));
            formBuilder.AddAttribute(43, "ValidateFor", (Expression<Func<DateTime?>>)(() => _guestBookingDetails.DateOfBirth));
            formBuilder.AddAttribute(44, "DisplayName", _localizer["Date Of Birth"].Value);
            formBuilder.AddAttribute(45, "Required", true);
            formBuilder.CloseComponent();
            // Shows dateValidationMessage separately, since the date check writes no entry into
            // any validation message store and so would not appear among the input's own messages.
            formBuilder.OpenElement(47, "div");
            formBuilder.AddAttribute(48, "class", "input__validation-message");
            formBuilder.OpenElement(49, "div");
            formBuilder.AddAttribute(50, "class", "validation-message");
            formBuilder.AddContent(51, dateValidationMessage);
            formBuilder.CloseElement();
            formBuilder.CloseElement();
            formBuilder.CloseElement();

            formBuilder.OpenElement(53, "div");
            formBuilder.AddAttribute(54, "class", "col-12");
            formBuilder.OpenComponent<TextInput>(55);
            formBuilder.AddAttribute(56, "ValidateFor", (Expression<Func<string>>)(() => _guestBookingDetails.GuestEmail));
            formBuilder.AddAttribute(57, "DisplayName", _localizer["Email"].Value);
            // Required follows the model's EmailMandatory value as read at each render.
            formBuilder.AddAttribute(58, "Required", _guestBookingDetails.EmailMandatory);
            formBuilder.AddAttribute(59, "Value", _guestBookingDetails.GuestEmail);
            formBuilder.AddAttribute(60, "ValueChanged", EventCallback.Factory.Create<string>(this, value => _guestBookingDetails.GuestEmail = value));
            formBuilder.AddAttribute(61, "ValueExpression", (Expression<Func<string>>)(() => _guestBookingDetails.GuestEmail));
            formBuilder.CloseComponent();
            formBuilder.CloseElement();

            formBuilder.OpenElement(63, "div");
            formBuilder.AddAttribute(64, "class", "col-12");
            formBuilder.OpenComponent<TextInput>(65);
            formBuilder.AddAttribute(66, "ValidateFor", (Expression<Func<string>>)(() => _guestBookingDetails.GuestPhoneNumber));
            formBuilder.AddAttribute(67, "DisplayName", _localizer["Phone Number"].Value);
            // Required follows the model's PhoneMandatory value as read at each render.
            formBuilder.AddAttribute(68, "Required", _guestBookingDetails.PhoneMandatory);
            formBuilder.AddAttribute(69, "Value", _guestBookingDetails.GuestPhoneNumber);
            formBuilder.AddAttribute(70, "ValueChanged", EventCallback.Factory.Create<string>(this, value => _guestBookingDetails.GuestPhoneNumber = value));
            formBuilder.AddAttribute(71, "ValueExpression", (Expression<Func<string>>)(() => _guestBookingDetails.GuestPhoneNumber));
            formBuilder.CloseComponent();
            formBuilder.CloseElement();

            formBuilder.CloseElement();

            formBuilder.OpenComponent<ModalActions>(73);
            formBuilder.AddAttribute(74, "ChildContent", (RenderFragment)(actionsBuilder =>
            {
                actionsBuilder.OpenElement(75, "div");
                actionsBuilder.AddAttribute(76, "class", "d-flex flex-row justify-content-between align-items-center my-2 align-self-end gap-2");
                actionsBuilder.OpenElement(77, "div");
                actionsBuilder.AddAttribute(78, "class", "d-flex flex-row gap-2 ");

                actionsBuilder.OpenComponent<Button>(79);
                // Cancel calls Instance.Cancel directly, with no validation.
                actionsBuilder.AddAttribute(80, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, Instance.Cancel));
                actionsBuilder.AddAttribute(81, "Variant", Variant.Secondary);
                actionsBuilder.AddAttribute(82, "ChildContent", (RenderFragment)(buttonBuilder =>
                    buttonBuilder.AddContent(83, _localizer["Cancel"].Value)));
                actionsBuilder.CloseComponent();

                actionsBuilder.OpenComponent<Button>(85);
                // Submit type routes the click through EditForm's submit, so validation runs
                // before HandleValidSubmit.
                actionsBuilder.AddAttribute(86, "Type", ButtonType.Submit);
                actionsBuilder.AddAttribute(87, "ChildContent", (RenderFragment)(buttonBuilder =>
                    buttonBuilder.AddContent(88, _localizer["Save"].Value)));
                actionsBuilder.CloseComponent();

                actionsBuilder.CloseElement();
                actionsBuilder.CloseElement();
            }));
            formBuilder.CloseComponent();
        }));
        builder.CloseComponent();
    }

    #endregion Rendering

    #region Lifecycle methods

    protected override async Task OnInitializedAsync()
    {
        // LazyGet is awaited before the model exists, so the first render happens with a null
        // model and draws nothing.
        var channelPortalConfig = (await _bootstrapService.BootstrapInfoWrapper.LazyGet()).ChannelPortalGuestConfiguration;
        // A new guest starts as not the primary contact and with no date of birth.
        _guestBookingDetails = GuestDetails ?? new CreateGuestDetailsRequest { MakePrimaryContact = false, DateOfBirth = null };
        // Copies the portal's email and phone requirements onto the model; this overwrites any
        // values a passed-in GuestDetails carried.
        _guestBookingDetails.ChannelPortalConfigEmailMandatory = channelPortalConfig.IsGuestEmailRequired;
        _guestBookingDetails.ChannelPortalConfigPhoneNumberMandatory = channelPortalConfig.IsGuestPhoneNumberRequired;
        // Replaces the placeholder context with one over the real model; the handler is subscribed
        // on this new instance, which is the one Dispose later detaches from.
        _editContext = new EditContext(_guestBookingDetails);
        _editContext.OnValidationRequested += OnValidationRequested;
        await base.OnInitializedAsync();
    }

    /// <summary>
    /// Compares against the current local date and time, so a date-only value for today is at or
    /// before now and passes, while tomorrow is flagged. A null date makes the lifted comparison
    /// false, which clears the message; this check does not by itself reject an empty date.
    /// </summary>
    private void OnValidationRequested(object? sender, ValidationRequestedEventArgs e)
    {
        if (_guestBookingDetails.DateOfBirth > DateTime.Now)
        {
            dateValidationMessage = _localizer["The date of birth is not correct."];
        }
        else
        {
            dateValidationMessage = string.Empty;
        }
    }

    #endregion Lifecycle methods

    #region

    /// <summary>
    /// Ignores null so the flag only changes on an explicit true or false.
    /// </summary>
    private void HandlePrimaryContactSelected(bool? makePrimaryContact)
    {
        if (makePrimaryContact != null)
        {
            _guestBookingDetails.MakePrimaryContact = makePrimaryContact.Value;
        }
    }

    /// <summary>
    /// Calling _editContext.Validate raises OnValidationRequested, refreshing dateValidationMessage
    /// from the current date before it is checked, so a future birth date keeps the modal open.
    /// </summary>
    private void HandleValidSubmit()
    {
        if (_editContext.Validate() && string.IsNullOrEmpty(dateValidationMessage))
        {
            // Hands the edited model to the modal instance as its result.
            Instance.Close(_guestBookingDetails);
        }
        else
        {
            // Re-renders so the refreshed date message becomes visible.
            StateHasChanged();
        }
    }

    #endregion

    public void Dispose()
    {
        // Detaches from the context built in OnInitializedAsync so that context no longer holds a
        // reference to this component.
        _editContext.OnValidationRequested -= OnValidationRequested;
    }
}
