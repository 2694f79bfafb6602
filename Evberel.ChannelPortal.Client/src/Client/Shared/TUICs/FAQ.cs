/*
 * Renders an FAQ section from a JSON Model: a localized heading in a left column and, in the right
 * column, one collapsible Accordion per item, with the item's title as the header and its content
 * as the body. OnParametersSet turns the Model string into an FAQSchema, and BuildRenderTree draws
 * nothing until that has happened. GetProperties describes the same shape to the content editor as
 * a repeated object with Title and Content strings, so edits made there produce JSON this
 * component can read.
 */
using Evberel.ChannelPortal.Client.Shared.TUICs.Models;
using Evberel.ChannelPortal.Components.Client;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.Extensions.Localization;
using System.Collections.Generic;
using System.Text.Json;
using System.Threading.Tasks;
using TraderX.Core.ContentManagement.Shared.Models;
using TraderX.Core.ContentManagement.Shared.Services.Render;

namespace Evberel.ChannelPortal.Client.Shared.TUICs
{
    public class FAQ : ComponentBase, ILayoutComponent
    {
        [Inject]
        private IStringLocalizer<FAQ> _localizer { get; set; }
        [Parameter]
        public string Model { get; set; }
        [Parameter]
        public bool Preview { get; set; }

        /// <summary>
        /// Stays null while Model is null or empty. Once set it keeps the last parsed value,
        /// because a later empty Model does not clear it.
        /// </summary>
        private Models.FAQSchema _faqSchema { get; set; }

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            // Covers the first render before any Model has been parsed, and a component placed
            // with no content yet.
            if (_faqSchema != null) {
                builder.OpenElement(0, "div");
                builder.AddAttribute(1, "class", "row w-100 my-4");
                builder.OpenElement(2, "div");
                builder.AddAttribute(3, "class", "col-12 col-md-3 mb-4");
                builder.OpenElement(4, "span");
                builder.AddAttribute(5, "class", "text text-display1");
                // The heading comes from the localizer under the key "FAQ's". When no matching
                // resource exists, the key itself is shown.
                builder.AddContent(6, _localizer["FAQ's"].Value);
                builder.CloseElement();
                builder.CloseElement();
                builder.OpenElement(8, "div");
                builder.AddAttribute(9, "class", "col-12 col-md-9");
                // Every iteration reuses the same sequence numbers, which is how Blazor expects
                // loops to be written. The lambdas capture this iteration's item, so each
                // accordion shows its own title and content.
                foreach (var item in _faqSchema.FAQItems)
                {
                    builder.OpenComponent<Accordion>(10);
                    builder.AddAttribute(11, "DisableMargin", true);
                    builder.AddAttribute(12, "PlusIcon", true);
                    builder.AddAttribute(13, "Header", (RenderFragment)(header =>
                    {
                        header.OpenElement(14, "div");
                        header.AddAttribute(15, "class", "w-100");
                        header.OpenComponent<Text>(16);
                        header.AddAttribute(17, "Typography", Typography.Subtitle1);
                        header.AddAttribute(18, "Class", "text-start");
                        header.AddAttribute(19, "ChildContent", (RenderFragment)(title =>
                        {
                            title.AddContent(20, item.Title);
                        }));
                        header.CloseComponent();
                        header.CloseElement();
                    }));
                    builder.AddAttribute(21, "Body", (RenderFragment)(body =>
                    {
                        body.OpenElement(22, "div");
                        body.AddAttribute(23, "class", "px-4");
                        body.OpenComponent<Text>(24);
                        body.AddAttribute(25, "ChildContent", (RenderFragment)(content =>
                        {
                            content.AddContent(26, item.Content);
                        }));
                        body.CloseComponent();
                        body.CloseElement();
                    }));
                    builder.CloseComponent();
                }
                builder.CloseElement();
                builder.CloseElement();
            }
        }

        protected override void OnParametersSet()
        {
            if (!string.IsNullOrEmpty(Model))
            {
                // System.Text.Json matches property names case-sensitively by default, so the JSON
                // names must match FAQSchema exactly. Malformed JSON throws a JsonException out of
                // this method.
                _faqSchema = JsonSerializer.Deserialize<Models.FAQSchema>(Model);
            }
        }

        public async Task<List<ComponentProperty>> GetProperties()
        {
            return new List<ComponentProperty> {
                new ComponentProperty
                {
                    // These names must line up with the JSON read in OnParametersSet. nameof keeps
                    // the outer name tied to FAQSchema, while "Title" and "Content" are plain
                    // strings that must match the item properties used in BuildRenderTree.
                    Name = nameof(Models.FAQSchema.FAQItems),
                    Type = PropertyType.Many,
                    ValueType = PropertyValueType.Object,
                    Properties = new List<ComponentProperty>
                    {
                        new ComponentProperty
                        {
                            Name = "Title",
                            Type = PropertyType.Single,
                            ValueType = PropertyValueType.String
                        },
                        new ComponentProperty
                        {
                            Name = "Content",
                            Type = PropertyType.Single,
                            ValueType = PropertyValueType.String
                        },
                    }
                },
            };
        }

        public string Name => "FAQ";

        public string Schema => "";
    }
}
