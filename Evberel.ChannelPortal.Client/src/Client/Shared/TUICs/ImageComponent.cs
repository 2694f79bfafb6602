/*
 * Renders one image from a JSON Model that holds its address, an optional aspect ratio and an
 * optional fit type. In editor preview it draws a square, contain-fitted thumbnail; otherwise it
 * draws a full-width rounded image styled from the model's ratio and fit. The Model is parsed in
 * both OnInitialized and OnParametersSet. GetProperties tells the editor to pick the Url with an
 * image browser and to offer the fit type as a fixed list of CSS keywords.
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
    public class ImageComponent : ComponentBase, ILayoutComponent
    {
        [Parameter]
        public string Model { get; set; }
        [Parameter]
        public bool Preview { get; set; }
        private Image _image;

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            if (_image != null)
            {
                // Preview ignores AspectRatio and FitType, so every thumbnail has the same square
                // shape.
                if (Preview)
                {
                    builder.OpenElement(0, "img");
                    builder.AddAttribute(1, "src", _image.Url);
                    builder.AddAttribute(2, "style", "aspect-ratio: 1/1; object-fit: contain; width: 100%");
                    builder.CloseElement();
                }
                else
                {
                    // The two branches use different sequence numbers, so switching Preview
                    // replaces the img element instead of patching one into the other.
                    builder.OpenElement(3, "img");
                    builder.AddAttribute(4, "class", "w-100 rounded");
                    // Each part appears only when it is set. AspectRatio "16/9" with FitType
                    // "cover" gives "aspect-ratio: 16/9; object-fit: cover;", and with both blank
                    // the style is a single space.
                    builder.AddAttribute(5, "style",
                        (string.IsNullOrWhiteSpace(_image.AspectRatio) ? "" : $"aspect-ratio: {_image.AspectRatio};") + " " +
                        (string.IsNullOrWhiteSpace(_image.FitType) ? "" : $"object-fit: {_image.FitType};"));
                    builder.AddAttribute(6, "src", _image.Url);
                    builder.CloseElement();
                }
            }
        }

        public string Name => "Image Component";

        public string Schema => "Image";

        /// <summary>
        /// In the FitType list, each key is the label offered to the editor and each value is the
        /// object-fit keyword stored in FitType, which BuildRenderTree writes into the style
        /// unchanged.
        /// </summary>
        public async Task<List<ComponentProperty>> GetProperties()
        {
            return new List<ComponentProperty> {
                new ComponentProperty
                {
                    Name = nameof(Image.Url),
                    Type = PropertyType.Single,
                    ValueType = PropertyValueType.String,
                    Attributes = new Dictionary<string, string>
                    {
                        { "ImageBrowser", "true" }
                    }
                },
                new ComponentProperty
                {
                    Name = nameof(Image.AspectRatio),
                    Type = PropertyType.Single,
                    ValueType = PropertyValueType.String
                },
                new ComponentProperty
                {
                    Name = nameof(Image.FitType),
                    Type = PropertyType.Single,
                    ValueType = PropertyValueType.String,
                    Values = new Dictionary<object, object>()
                    {
                        { "Contain", "contain" },
                        { "Cover", "cover" },
                        { "Fill", "fill" },
                        { "None", "none" },
                        { "Scale Down", "scale-down" }
                    }
                }
            };
        }

        /// <summary>
        /// On the first render Blazor calls OnInitialized and then OnParametersSet, so both parse
        /// the same Model. After that only OnParametersSet runs, on every parameter update.
        /// </summary>
        protected override void OnInitialized()
        {
            if (!string.IsNullOrEmpty(Model))
                _image = JsonSerializer.Deserialize<Image>(Model);

            base.OnInitialized();
        }

        protected override void OnParametersSet()
        {
            if (!string.IsNullOrEmpty(Model))
                _image = JsonSerializer.Deserialize<Image>(Model);

            base.OnParametersSet();
        }

        public class Image
        {
            public string Url { get; set; }
            public string AspectRatio { get; set; }
            public string FitType { get; set; }
        }
    }
}
