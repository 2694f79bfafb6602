/*
 * Renders HTML supplied in a JSON Model as raw markup, with no wrapping element. OnParametersSet
 * parses the Model into HtmlContent, and GetProperties offers the single HTML field to the editor
 * as a textarea.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using System;
using System.Collections.Generic;
using System.Text.Json;
using System.Threading.Tasks;
using TraderX.Core.ContentManagement.Shared.Models;
using TraderX.Core.ContentManagement.Shared.Services.Render;

namespace Evberel.ChannelPortal.Client.Shared.TUICs
{
    public class HtmlComponent : ComponentBase, ILayoutComponent
    {
        [Parameter]
        public string Model { get; set; }
        [Parameter]
        public bool Preview { get; set; }
        private HtmlContent _content;

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            // Nothing is emitted when no content has been parsed or when the HTML is blank.
            if (_content != null && !string.IsNullOrWhiteSpace(_content.HTML)) {
                // The MarkupString cast makes Blazor insert the string as markup instead of
                // encoding it as text.
                builder.AddContent(0, (MarkupString)_content.HTML);
            }
        }

        public string Name => "HTML Content";

        public string Schema
            => null;

        public async Task<List<ComponentProperty>> GetProperties()
        {
            return new List<ComponentProperty> {
                new ComponentProperty
                {
                    Name = nameof(HtmlContent.HTML),
                    Type = PropertyType.Single,
                    ValueType = PropertyValueType.String,
                    Attributes = new Dictionary<string, string>
                    {
                        { "textarea", "true" }
                    }
                },
            };
        }

        protected override void OnParametersSet()
        {
            // If deserialization throws, the exception is discarded and _content keeps what it
            // held before, which is null on first use. The component then renders either nothing
            // or its previous HTML.
            try
            {
                if (!string.IsNullOrEmpty(Model))
                    _content = JsonSerializer.Deserialize<HtmlContent>(Model);
            }
            catch (Exception)
            { }
            finally
            {
                // This runs whether or not parsing succeeded.
                base.OnParametersSet();
            }
        }

        public class HtmlContent
        {
            public string HTML { get; set; }
        }
    }
}
