using Microsoft.AspNetCore.Components.Rendering;

namespace Evberel.ChannelPortal.Components.Client;

/// <summary>
/// One card of MultiSelectCards. A click reports the state asked for: true to select an inactive
/// card, false to clear an active one.
/// </summary>
public class MultiSelectCardOption : ComponentBase
{
    [Parameter] public string? CssClass { get; set; }

    [Parameter] public bool Active { get; set; }

    [Parameter] public bool Disabled { get; set; }

    [Parameter] public EventCallback<bool> OnClicked { get; set; }

    [Parameter] public RenderFragment? ChildContent { get; set; }

    private string _class => "evberel-multi-select-card__option" + (Active ? " evberel-multi-select-card__option--active" : "");

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenElement(0, "div");
        builder.AddAttribute(1, "class", CssClass);
        builder.OpenElement(2, "button");
        builder.AddAttribute(3, "type", "button");
        builder.AddAttribute(4, "class", _class);
        builder.AddAttribute(5, "disabled", Disabled);
        builder.AddAttribute(6, "onclick", EventCallback.Factory.Create(this, () => OnClicked.InvokeAsync(!Active)));
        builder.AddContent(7, ChildContent);
        builder.CloseElement();
        builder.CloseElement();
    }
}
