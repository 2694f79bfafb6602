/*
 * Edits one user's admin flag and role membership inside a modal. OnParametersSet copies the
 * incoming flag and role list into private state: _isAdmin and a dictionary from RoleId to ticked.
 * The checkboxes edit only that copy. Submitting the EditForm runs Save, which turns the copy into
 * the response object and hands it to the cascaded ModalInstance; Cancel ends the modal through
 * the same instance without building a response.
 */
using Evberel.ChannelPortal.Client.Pages.BusinessProfile.Models;
using Evberel.ChannelPortal.Components.Client;
using Evberel.ChannelPortal.ViewModel.Shared.Models;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.Extensions.Localization;
using System.Linq.Expressions;

namespace Evberel.ChannelPortal.Client.Pages.BusinessProfile.Modals;

/// <summary>
/// Lets a manager tick a user's admin flag and roles; Save closes the modal with a
/// ManageTradingEntityRolesModalResponse, Cancel closes it without a result.
/// </summary>
public class ManageTradingEntityRolesModal : ComponentBase
{
    [CascadingParameter] public ModalInstance Instance { get; set; } = default!;

    [Parameter] public bool CurrentUserIsAdmin { get; set; }

    [Parameter] public List<string> CurrentUserRoles { get; set; } = new();

    [Parameter] public List<TradingEntityUserRole> AvailableRoles { get; set; } = new();

    [Inject] private IStringLocalizer<ManageTradingEntityRolesModal> _localizer { get; set; } = default!;

    /// <summary>
    /// One instance for the component's lifetime. It is the EditForm model, and Save overwrites
    /// both of its properties before every Close.
    /// </summary>
    private readonly ManageTradingEntityRolesModalResponse _response = new();
    /// <summary>
    /// Nullable because Checkbox binds bool?; Save treats null the same as false.
    /// </summary>
    private bool? _isAdmin;
    /// <summary>
    /// One entry per RoleId from AvailableRoles; a RoleId listed twice keeps a single entry,
    /// because the indexer overwrites.
    /// </summary>
    private readonly Dictionary<string, bool?> _roles = new();

    /// <summary>
    /// Runs again whenever the parent passes parameters, which clears and rebuilds the dictionary
    /// and discards any ticks not yet saved.
    /// </summary>
    protected override void OnParametersSet()
    {
        _isAdmin = CurrentUserIsAdmin;
        _roles.Clear();
        foreach (var role in AvailableRoles)
        {
            // Exact string match against the current roles. Example: current roles A and X with
            // available roles A and B give A ticked and B unticked. X never enters the dictionary,
            // so Save cannot return it.
            _roles[role.RoleId] = CurrentUserRoles.Contains(role.RoleId);
        }
    }

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenComponent<EditForm>(0);
        builder.AddAttribute(1, "Model", _response);
        // Fires only after the form validates _response; Save does not use the EditContext.
        builder.AddAttribute(2, "OnValidSubmit", EventCallback.Factory.Create<EditContext>(this, Save));
        builder.AddAttribute(3, "ChildContent", (RenderFragment<EditContext>)(context => formBuilder =>
        {
            formBuilder.OpenElement(4, "div");
            formBuilder.AddAttribute(5, "class", "d-flex flex-column gap-3 mb-3");

            formBuilder.OpenComponent<Checkbox>(6);
            formBuilder.AddAttribute(7, "Value", _isAdmin);
            // Writes straight into the field, and the new value is read back on the next render.
            formBuilder.AddAttribute(8, "ValueChanged", EventCallback.Factory.Create<bool?>(this, value => _isAdmin = value));
            formBuilder.AddAttribute(9, "ValueExpression", (Expression<Func<bool?>>)(() => _isAdmin));
            formBuilder.AddAttribute(10, "ChildContent", (RenderFragment)(label => label.AddContent(11, _localizer["Admin"].Value)));
            formBuilder.CloseComponent();

            // Follows AvailableRoles in order. Every RoleId has an entry here, since
            // OnParametersSet ran before rendering.
            foreach (var role in AvailableRoles)
            {
                var roleValue = _roles[role.RoleId];
                formBuilder.OpenComponent<Checkbox>(12);
                formBuilder.AddAttribute(13, "Value", roleValue);
                // The foreach variable is fresh on each iteration, so each checkbox's callback
                // updates its own role's entry.
                formBuilder.AddAttribute(14, "ValueChanged", EventCallback.Factory.Create<bool?>(this, value => _roles[role.RoleId] = value));
                formBuilder.AddAttribute(15, "ValueExpression", (Expression<Func<bool?>>)(() => roleValue));
                formBuilder.AddAttribute(16, "ChildContent", (RenderFragment)(label =>
                {
                    label.OpenElement(17, "div");
                    label.OpenComponent<Text>(18);
                    label.AddAttribute(19, "DisableMargin", true);
                    label.AddAttribute(20, "ChildContent", (RenderFragment)(name => name.AddContent(21, role.DisplayName)));
                    label.CloseComponent();
                    label.OpenComponent<Text>(22);
                    label.AddAttribute(23, "DisableMargin", true);
                    label.AddAttribute(24, "Typography", Typography.Caption);
                    label.AddAttribute(25, "ChildContent", (RenderFragment)(description => description.AddContent(26, role.Description)));
                    label.CloseComponent();
                    label.CloseElement();
                }));
                formBuilder.CloseComponent();
            }

            formBuilder.CloseElement();

            formBuilder.OpenComponent<ModalActions>(27);
            formBuilder.AddAttribute(28, "ChildContent", (RenderFragment)(actions =>
            {
                actions.OpenElement(29, "div");
                actions.AddAttribute(30, "class", "d-flex flex-row justify-content-between align-items-center my-2 align-self-end gap-2");
                actions.OpenElement(31, "div");
                actions.AddAttribute(32, "class", "d-flex flex-row gap-2 ");

                actions.OpenComponent<Button>(33);
                actions.AddAttribute(34, "Outlined", true);
                // Not a submit button, so it closes the modal without validation.
                actions.AddAttribute(35, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, Cancel));
                actions.AddAttribute(36, "ChildContent", (RenderFragment)(label => label.AddContent(37, _localizer["Cancel"].Value)));
                actions.CloseComponent();

                actions.OpenComponent<Button>(38);
                // Submit posts the EditForm, which leads to OnValidSubmit and so to Save.
                actions.AddAttribute(39, "Type", ButtonType.Submit);
                actions.AddAttribute(40, "ChildContent", (RenderFragment)(label => label.AddContent(41, _localizer["Save"].Value)));
                actions.CloseComponent();

                actions.CloseElement();
                actions.CloseElement();
            }));
            formBuilder.CloseComponent();
        }));
        builder.CloseComponent();
    }

    private void Cancel()
    {
        Instance.Cancel();
    }

    private void Save()
    {
        _response.IsAdmin = _isAdmin == true;
        // Keeps only roles whose value is exactly true, so unticked and null entries are left out;
        // the order follows the dictionary's enumeration.
        _response.RoleIds = _roles.Where(r => r.Value == true).Select(r => r.Key).ToList();
        // Close carries the response; Cancel passes nothing back.
        Instance.Close(_response);
    }
}
