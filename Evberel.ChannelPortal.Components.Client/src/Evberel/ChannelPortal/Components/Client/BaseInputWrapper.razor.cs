/*
 * Lays out a form field around the input passed in as child content: an optional label, the input,
 * a validation message and an optional icon. All of these are driven by the BaseInput parent that
 * is passed in. The parent supplies the display name, required flag, validation target and icon
 * settings, so the wrapper keeps no state of its own.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.AspNetCore.Components.Rendering;

namespace Evberel.ChannelPortal.Components.Client;

public class BaseInputWrapper<TValue> : ComponentBase
{
    [Parameter]
    public RenderFragment? ChildContent { get; set; }

    [Parameter]
    public BaseInput<TValue> Parent { get; set; }

    [Parameter]
    public bool DisableLabel { get; set; } = false;

    /// <summary>
    /// Flag denoting if the inner ValidationMessage component should not render.
    /// </summary>
    [Parameter]
    public bool SuppressValidationMessage { get; set; } = false;

    private bool _isRequired => Parent.Required;
    private bool _hasIcon => !string.IsNullOrWhiteSpace(Parent.Icon);
    private bool _isStart => Parent.IconPosition == IconPosition.Start;

    /// <summary>
    /// No icon gives no class. With an icon, Start gives the start class, and any other position
    /// gives the end class.
    /// </summary>
    private string _fieldClass => _hasIcon ? _isStart ? "input__field--icon-start" : "input__field--icon-end" : "";
    private string _iconClass => _isStart ? "input__field__icon--start" : "input__field__icon--end";

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenElement(0, "div");
        builder.AddAttribute(1, "class", "input");
        // A label is shown only when labels are not disabled and the parent has a non-blank
        // display name.
        if (!DisableLabel && !string.IsNullOrWhiteSpace(Parent.DisplayName))
        {
            builder.OpenElement(2, "div");
            builder.AddAttribute(3, "class", "input__label-wrapper");
            builder.OpenElement(4, "label");
            builder.AddAttribute(5, "class", "input__label");
            builder.OpenComponent<Text>(6);
            builder.AddAttribute(7, "Typography", Typography.Label3);
            builder.AddAttribute(8, "ChildContent", (RenderFragment)(label =>
            {
                label.AddContent(9, Parent.DisplayName);
                // Required fields get an asterisk after the name.
                if (_isRequired)
                    label.AddMarkupContent(10, "<span class=\"input__required\">*</span>");
            }));
            builder.CloseComponent();
            builder.CloseElement();
            builder.CloseElement();
        }

        builder.OpenElement(11, "div");
        builder.AddAttribute(12, "class", "input__field " + _fieldClass);
        builder.AddContent(13, ChildContent);
        // Rendered after the child input, and only when the parent names an expression to
        // validate.
        if (!SuppressValidationMessage && Parent.ValidateFor != null)
        {
            builder.OpenElement(14, "div");
            builder.AddAttribute(15, "class", "input__validation-message");
            builder.OpenComponent<ValidationMessage<TValue>>(16);
            builder.AddAttribute(17, "For", Parent.ValidateFor);
            builder.CloseComponent();
            builder.CloseElement();
        }
        // Parent.Icon only decides whether the icon is shown; the drawn path is fixed here.
        if (_hasIcon)
        {
            builder.OpenElement(18, "div");
            builder.AddAttribute(19, "class", "input__field__icon " + _iconClass);
            builder.OpenComponent<Icon>(20);
            builder.AddAttribute(21, "Markup", "<path fill=\"currentColor\" d=\"M16.781 15.678h.326l6.397 6.397a1.01 1.01 0 0 1-1.43 1.429l-6.455-6.456-.124-.125-.14.108a9.4 9.4 0 1 1 1.676-1.675l-.25.322ZM9.601 17A7.4 7.4 0 1 0 9.6 2.2a7.4 7.4 0 0 0 0 14.8Z\" />");
            builder.AddAttribute(22, "Size", 16);
            builder.CloseComponent();
            builder.CloseElement();
        }
        builder.CloseElement();
        builder.CloseElement();
    }
}
