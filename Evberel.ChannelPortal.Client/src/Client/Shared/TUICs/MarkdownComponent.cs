/*
 * Converts Markdown from a JSON Model into HTML and renders it inside a div. OnParametersSet
 * parses the Model into MarkdownContent, and GetProperties offers the Markdown field to the editor
 * as a textarea.
 */
using Markdig;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using System.Collections.Generic;
using System.Text.Json;
using System.Threading.Tasks;
using TraderX.Core.ContentManagement.Shared.Models;
using TraderX.Core.ContentManagement.Shared.Services.Render;

namespace Evberel.ChannelPortal.Client.Shared.TUICs
{
    public class MarkdownComponent : ComponentBase, ILayoutComponent
    {
        [Parameter]
        public string Model { get; set; }
        [Parameter]
        public bool Preview { get; set; }
        private MarkdownContent _content;
        /// <summary>
        /// Built once and shared by all instances. DisableHtml makes Markdig treat raw HTML in the
        /// source as literal text instead of passing it through as markup.
        /// </summary>
        private static readonly MarkdownPipeline _pipeline = new MarkdownPipelineBuilder().DisableHtml().Build();

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            // Blank or unparsed content renders nothing, not even the empty div.
            if (_content != null && !string.IsNullOrWhiteSpace(_content.Markdown)) {
                builder.OpenElement(0, "div");
                builder.AddContent(1, (MarkupString)Markdig.Markdown.ToHtml(_content.Markdown, _pipeline));
                builder.CloseElement();
            }
        }

        public string Name => "Markup Content";

        public string Schema
            => null;

        public async Task<List<ComponentProperty>> GetProperties()
        {
            return new List<ComponentProperty> {
                new ComponentProperty
                {
                    Name = nameof(MarkdownContent.Markdown),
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
            // An empty Model keeps the previously parsed content, and malformed JSON throws out of
            // this method.
            if (!string.IsNullOrEmpty(Model))
                _content = JsonSerializer.Deserialize<MarkdownContent>(Model);

            base.OnParametersSet();
        }

        public class MarkdownContent
        {
            public string Markdown { get; set; }
        }
    }
}
