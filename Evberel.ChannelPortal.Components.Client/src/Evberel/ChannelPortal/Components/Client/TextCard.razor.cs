/*
 * Renders a content card whose class list combines the caller's Class, a padding class unless
 * PaddingDisabled is set, and a color class chosen from Variant, with CardContent placed inside.
 */
using Evberel.ChannelPortal.Components.Client.Models;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;

namespace Evberel.ChannelPortal.Components.Client;

public class TextCard : ComponentBase
{
    [Parameter, EditorRequired]
    public RenderFragment CardContent { get; set; } = default!;

    [Parameter]
    public bool PaddingDisabled { get; set; }

    [Parameter]
    public EvberelTextCardColorVariants? Variant { get; set; }

    [Parameter]
    public string Class { get; set; } = default!;

    private string _class =>
        PaddingDisabled ? "" : "evberel-card__content--padding";

    /// <summary>
    /// Maps each listed variant to its modifier class, and a null Variant to no class at all.
    /// </summary>
    private string _cardColor =>
        Variant switch
        {
            EvberelTextCardColorVariants.Dark
                => "evberel-card--dark",
            EvberelTextCardColorVariants.Primary
                => "evberel-card--primary",
            EvberelTextCardColorVariants.Secondary
                => "evberel-card--secondary",
            EvberelTextCardColorVariants.Transparent
                => "evberel-card--transparent",
            EvberelTextCardColorVariants.Warning
                => "evberel-card--warning",
            EvberelTextCardColorVariants.Danger
                => "evberel-card--danger",
            null => ""
        };

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenElement(0, "div");
        // Example: Class "wide", padding left on and Variant Primary give "evberel-card__content
        // wide evberel-card__content--padding evberel-card--primary".
        builder.AddAttribute(1, "class", "evberel-card__content " + Class + " " + _class + " " + _cardColor);
        builder.AddContent(2, CardContent);
        builder.CloseElement();
    }
}
