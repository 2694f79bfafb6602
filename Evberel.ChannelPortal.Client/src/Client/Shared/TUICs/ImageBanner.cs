/*
 * Shows a full-width banner image described by a JSON Model with an image address and an optional
 * aspect ratio. OnParametersSet parses the Model, BuildRenderTree emits a div holding a single
 * img, and GetProperties lists the Image and Ratio fields to the editor as plain strings.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using System.Collections.Generic;
using System.Text.Json;
using System.Threading.Tasks;
using TraderX.Core.ContentManagement.Shared.Models;
using TraderX.Core.ContentManagement.Shared.Services.Render;

namespace Evberel.ChannelPortal.Client.Shared.TUICs
{
    public class ImageBanner : ComponentBase, ILayoutComponent
    {
        [Parameter]
        public string Model { get; set; }
        [Parameter]
        public bool Preview { get; set; }
        /// <summary>
        /// Null until a non-blank Model arrives. A later blank Model leaves the last value in
        /// place.
        /// </summary>
        private ImageBannerSchema _image;

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            if (_image != null)
            {
                builder.OpenElement(0, "div");
                builder.AddAttribute(1, "class", "w-100");
                builder.OpenElement(2, "img");
                builder.AddAttribute(3, "src", _image.Image);
                // The ratio is copied into the CSS as written: Ratio "3/1" gives "aspect-ratio:
                // 3/1". A blank Ratio gives an empty style, so the image keeps its natural height.
                builder.AddAttribute(4, "style", string.IsNullOrWhiteSpace(_image.Ratio) ? "" : $"aspect-ratio: {_image.Ratio}");
                builder.AddAttribute(5, "class", "w-100");
                builder.CloseElement();
                builder.CloseElement();
            }
        }

        public async Task<List<ComponentProperty>> GetProperties()
        {
            return new List<ComponentProperty> {
                    new ComponentProperty
                    {
                        Name = nameof(ImageBannerSchema.Image),
                        ValueType = PropertyValueType.String,
                        Type = PropertyType.Single
                    },
                    new ComponentProperty
                    {
                        Name = nameof(ImageBannerSchema.Ratio),
                        ValueType = PropertyValueType.String,
                        Type = PropertyType.Single
                    },
                };
        }

        public string Name => "Image Banner";

        public string Schema => null;

        protected override void OnParametersSet()
        {
            // Unlike the other components in this folder, this check also skips whitespace-only
            // Models, which would otherwise fail to parse as JSON.
            if (!string.IsNullOrWhiteSpace(Model))
            {
                _image = JsonSerializer.Deserialize<ImageBannerSchema>(Model);
            }

            base.OnParametersSet();
        }

        public class ImageBannerSchema
        {
            public string Image { get; set; }
            public string Ratio { get; set; }
        }
    }
}
