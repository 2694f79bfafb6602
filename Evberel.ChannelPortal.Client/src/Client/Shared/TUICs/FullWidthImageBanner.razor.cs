/*
 * Renders a full-width banner image from a JSON Model parameter and describes itself to the
 * content-management layer through ILayoutComponent. Each time parameters are set, a non-blank
 * Model is deserialized into FullWidthImageBannerSchema; until that has happened, rendering
 * produces nothing. GetProperties exposes the single editable property, ImageUrl.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using System.Text.Json;
using TraderX.Core.ContentManagement.Shared.Models;
using TraderX.Core.ContentManagement.Shared.Services.Render;

namespace Evberel.ChannelPortal.Client.Shared.TUICs;
public class FullWidthImageBanner : ComponentBase, ILayoutComponent
{
    private FullWidthImageBannerSchema _image;

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        if (_image == null)
        {
            return;
        }

        builder.OpenElement(0, "div");
        builder.AddAttribute(1, "class", "position-relative overflow-hidden w-100 fw-image-banner__height");
        builder.OpenElement(2, "img");
        // The src comes straight from the parsed JSON; for example, a Model of
        // {"ImageUrl":"/a.png"} renders src="/a.png".
        builder.AddAttribute(3, "src", _image.ImageUrl);
        builder.AddAttribute(4, "class", "position-absolute w-100 h-100 fw-image-banner");
        builder.CloseElement();
        builder.CloseElement();
    }

    protected override void OnParametersSet()
    {
        // A null or blank Model leaves any earlier parsed image in place, so the banner keeps
        // showing the last image.
        if (!string.IsNullOrWhiteSpace(Model))
        {
            _image = JsonSerializer.Deserialize<FullWidthImageBannerSchema>(Model);
        }
        base.OnParametersSet();
    }

    [Parameter]
    public string Model { get; set; }

    [Parameter]
    public bool Preview { get; set; } = false;

    public async Task<List<ComponentProperty>> GetProperties()
    {
        return new List<ComponentProperty>()
        {
            new ComponentProperty
            {
                Name = "ImageUrl",
                ValueType = PropertyValueType.String,
                Type = PropertyType.Text
            }
        };
    }

    public string Name => "Full Width Image Banner";

    public string Schema => null;

    public class FullWidthImageBannerSchema
    {
        public string ImageUrl { get; set; }
    }
}
