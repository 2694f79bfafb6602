using Evberel.ChannelPortal.Client.Shared.TUICs.Models;
using Evberel.ChannelPortal.Components.Client;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.Extensions.Localization;
using System.Text.Json;
using TraderX.Core.ContentManagement.Shared.Models;
using TraderX.Core.ContentManagement.Shared.Services.Render;

namespace Evberel.ChannelPortal.Client.Shared.TUICs;
/// <summary>
/// Footer assembled from the JSON in Model. The editable fields it offers come from GetProperties.
/// </summary>
public class TUICFooter : ComponentBase, ILayoutComponent
{
    /// <summary>
    /// The English heading text doubles as the lookup key, so "Find Us Here" must match the
    /// resource key exactly.
    /// </summary>
    [Inject]
    private IStringLocalizer<TUICFooter> _localizer { get; set; }
    /// <summary>
    /// Each deserialization replaces the whole schema object. Fields missing from a new Model are
    /// not merged from the old one.
    /// </summary>
    private FooterSchema _footerSchema { get; set; } = new FooterSchema();

    /// <summary>
    /// JSON text. Changes take effect only through OnParametersSet, never by reading this property
    /// during rendering.
    /// </summary>
    [Parameter]
    public string Model { get; set; }

    [Parameter]
    public bool Preview { get; set; } = false;

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        // _footerSchema starts as an empty schema, so this only trips when Model deserializes to
        // null, such as the JSON literal "null".
        if (_footerSchema == null)
        {
            return;
        }

        // Sequence numbers run 0 through 56 in source order and each is used once, which lets the
        // diff match frames between renders. New elements need their own unused numbers.
        builder.OpenElement(0, "footer");
        builder.AddAttribute(1, "class", "footer bg-evberel-grey d-flex justify-content-center py-5");
        builder.OpenElement(2, "div");
        builder.AddAttribute(3, "class", "w-100 container row w-100 d-flex justify-content-center");

        builder.OpenElement(4, "div");
        builder.AddAttribute(5, "class", "col-12 col-md-2 d-flex flex-column align-items-center mb-4");
        builder.OpenElement(6, "span");
        builder.AddAttribute(7, "class", "text text-subheading2 mb-1");
        // The cast uses LocalizedString's conversion to its text. AddContent encodes it, so markup
        // in a translation shows as literal text.
        builder.AddContent(8, (string)_localizer["Find Us Here"]);
        builder.CloseElement();
        builder.OpenElement(9, "div");
        builder.AddAttribute(10, "class", "flex-row d-flex gap-4 mb-1");
        // Each social icon is emitted only when its link is non-empty, so unset networks leave no
        // gap.
        if (!string.IsNullOrEmpty(_footerSchema.InstagramLink))
        {
            // The href comes straight from the JSON, and target _blank opens the network page in a
            // new tab.
            builder.OpenElement(11, "a");
            builder.AddAttribute(12, "class", "text-dark");
            builder.AddAttribute(13, "href", _footerSchema.InstagramLink);
            builder.AddAttribute(14, "target", "_blank");
            // AddMarkupContent inserts this HTML unencoded. It is a constant here, so no schema
            // data passes through it.
            builder.AddMarkupContent(15, "<i class=\"bi bi-instagram fs-4\"></i>");
            builder.CloseElement();
        }
        if (!string.IsNullOrEmpty(_footerSchema.FacebookLink))
        {
            builder.OpenElement(16, "a");
            builder.AddAttribute(17, "class", "text-dark");
            builder.AddAttribute(18, "href", _footerSchema.FacebookLink);
            builder.AddAttribute(19, "target", "_blank");
            builder.AddMarkupContent(20, "<i class=\"bi bi-facebook fs-4\"></i>");
            builder.CloseElement();
        }
        if (!string.IsNullOrEmpty(_footerSchema.YoutubeLink))
        {
            builder.OpenElement(21, "a");
            builder.AddAttribute(22, "class", "text-dark");
            builder.AddAttribute(23, "href", _footerSchema.YoutubeLink);
            builder.AddAttribute(24, "target", "_blank");
            builder.AddMarkupContent(25, "<i class=\"bi bi-youtube fs-4\"></i>");
            builder.CloseElement();
        }
        // Closes the icon row, then the social column. Every OpenElement needs its CloseElement in
        // reverse order, or later elements nest in the wrong parent.
        builder.CloseElement();
        builder.CloseElement();

        builder.OpenElement(26, "div");
        builder.AddAttribute(27, "class", "col-12 col-md-10 d-flex row row-cols-md-4 row-cols-2 justify-content-evenly");
        // Lists omitted from the JSON stay null, hence the null-conditional guard before looping.
        if (_footerSchema.Categories?.Any() == true)
        {
            foreach (var category in _footerSchema.Categories)
            {
                // Sequence numbers mark a position in this code and stay the same on every
                // iteration. Don't derive them from a loop index.
                builder.OpenElement(28, "div");
                builder.AddAttribute(29, "class", "d-flex flex-column mb-5 gap-3");
                // A category with null SubCategories still emits its empty div, which takes a cell
                // in the row-cols grid.
                if (category.SubCategories != null)
                {
                    foreach (var subCategory in category.SubCategories)
                    {
                        builder.OpenElement(30, "a");
                        builder.AddAttribute(31, "class", "text-dark text-decoration-none");
                        builder.AddAttribute(32, "href", subCategory.Link);
                        // An empty target keeps internal links in the same tab. Only ExternalLink
                        // opens a new one.
                        builder.AddAttribute(33, "target", subCategory.ExternalLink ? "_blank" : "");
                        // Typography and ChildContent are passed to the Text component by name, so
                        // they must match that component's parameter names.
                        builder.OpenComponent<Text>(34);
                        builder.AddAttribute(35, "Typography", Typography.Body1);
                        // Sequence 37 belongs to the inner builder of the Text component's
                        // ChildContent, not to this builder.
                        builder.AddAttribute(36, "ChildContent", (RenderFragment)(textBuilder => textBuilder.AddContent(37, subCategory.Name)));
                        builder.CloseComponent();
                        builder.CloseElement();
                    }
                }
                builder.CloseElement();
            }
        }
        builder.CloseElement();

        builder.OpenElement(38, "div");
        builder.AddAttribute(39, "class", "d-flex row row-cols-md-6 row-cols-2");
        // With no partners the row div still renders empty. With partners, row-cols-md-6 puts six
        // logos per row on medium screens and up, and row-cols-2 puts two on smaller ones.
        if (_footerSchema.Partners?.Any() == true)
        {
            foreach (var partner in _footerSchema.Partners)
            {
                builder.OpenElement(40, "div");
                builder.AddAttribute(41, "class", "p-0");
                builder.OpenElement(42, "a");
                builder.AddAttribute(43, "href", partner.Link);
                // Same rule as the category links: only ExternalLink true opens a new tab.
                builder.AddAttribute(44, "target", partner.ExternalLink ? "_blank" : "");
                builder.OpenElement(45, "img");
                // The partner's Name is used only as alt text. Logo supplies the image URL.
                builder.AddAttribute(46, "alt", partner.Name);
                builder.AddAttribute(47, "class", "img-fluid");
                builder.AddAttribute(48, "src", partner.Logo);
                builder.CloseElement();
                builder.CloseElement();
                builder.CloseElement();
            }
        }
        builder.CloseElement();

        builder.OpenElement(49, "div");
        builder.AddAttribute(50, "class", "col-12 flex-md-row flex-column mt-5 d-flex justify-content-between");
        builder.OpenElement(51, "span");
        builder.AddMarkupContent(52, "\r\n                    © ");
        // The year comes from the client clock at render time.
        builder.AddContent(53, DateTime.Now.Year);
        // Plain text that separates the year from the following link.
        builder.AddContent(54, " ");
        builder.AddMarkupContent(55, "<a class=\"text-decoration-none text\" target=\"_blank\" href=\"https://www.contoso.example/\">Contoso Ltd.</a> All Rights Reserved.\r\n                ");
        builder.CloseElement();
        // This span is a sibling of the first inside the flex container, so flex-md-row sets the
        // two side by side on medium screens and flex-column stacks them below that.
        builder.AddMarkupContent(56, "<span class=\"mt-2\">\r\n                    Powered by <a class=\"text-decoration-none text\" href=\"https://www.fabrikam.example/trader\" target=\"_blank\">Trader</a></span>");
        builder.CloseElement();

        // Closes the outer container div, then the footer element.
        builder.CloseElement();
        builder.CloseElement();
    }

    /// <summary>
    /// A null or empty Model keeps the previous schema. On first render that is the empty default,
    /// so only the static parts show. Malformed JSON throws.
    /// </summary>
    protected override void OnParametersSet()
    {
        // Only null and "" are skipped. A whitespace-only Model reaches the deserializer, which
        // throws because it holds no JSON value.
        if (string.IsNullOrEmpty(Model) == false)
        {
            // System.Text.Json matches names case-sensitively by default, so JSON keys must be
            // spelled exactly like FooterSchema's properties, e.g. "InstagramLink".
            _footerSchema = JsonSerializer.Deserialize<FooterSchema>(Model);
        }
    }

    /// <summary>
    /// Each Name here must match a FooterSchema property, or values entered through these fields
    /// won't deserialize into the schema.
    /// </summary>
    public async Task<List<ComponentProperty>> GetProperties()
    {
        // The nesting mirrors the JSON: Categories holds objects with SubCategories, and each of
        // those holds Name, Link and ExternalLink. The last three entries are plain top-level
        // strings.
        return new List<ComponentProperty>
        {
            new ComponentProperty
            {
                Name = "Categories",
                Type = PropertyType.List,
                ValueType = PropertyValueType.Object,
                Properties = new List<ComponentProperty>
                {
                    new ComponentProperty
                    {
                        // SubCategories is the only field of a category object, so a category
                        // column has no title of its own, only its links.
                        Name = "SubCategories",
                        Type = PropertyType.List,
                        ValueType = PropertyValueType.Object,
                        Properties = new List<ComponentProperty>
                        {
                            new ComponentProperty
                            {
                                Name = "Name",
                                Type = PropertyType.Text,
                                ValueType = PropertyValueType.String
                            },
                            new ComponentProperty
                            {
                                Name = "Link",
                                Type = PropertyType.Text,
                                ValueType = PropertyValueType.String
                            },
                            new ComponentProperty
                            {
                                Name = "ExternalLink",
                                Type = PropertyType.Text,
                                ValueType = PropertyValueType.Bool
                            }
                        }
                    }
                }
            },
            new ComponentProperty
            {
                Name = "Partners",
                Type = PropertyType.List,
                ValueType = PropertyValueType.Object,
                Properties = new List<ComponentProperty>
                {
                    new ComponentProperty
                    {
                        // Partner fields are flat: Name, Logo, Link and ExternalLink, which
                        // BuildRenderTree reads as alt, src, href and target.
                        Name = "Name",
                        Type = PropertyType.Text,
                        ValueType = PropertyValueType.String
                    },
                    new ComponentProperty
                    {
                        Name = "Logo",
                        Type = PropertyType.Text,
                        ValueType = PropertyValueType.String
                    },
                    new ComponentProperty
                    {
                        Name = "Link",
                        Type = PropertyType.Text,
                        ValueType = PropertyValueType.String
                    },
                    new ComponentProperty
                    {
                        Name = "ExternalLink",
                        Type = PropertyType.Text,
                        ValueType = PropertyValueType.Bool
                    },
                }
            },
            new ComponentProperty
            {
                Name = "InstagramLink",
                Type = PropertyType.Text,
                ValueType = PropertyValueType.String
            },
            new ComponentProperty
            {
                Name = "FacebookLink",
                Type = PropertyType.Text,
                ValueType = PropertyValueType.String
            },
            new ComponentProperty
            {
                Name = "YoutubeLink",
                Type = PropertyType.Text,
                ValueType = PropertyValueType.String
            }
        };
    }

    /// <summary>
    /// A fixed display label. It doesn't depend on Model or the schema.
    /// </summary>
    public string Name => "Footer";

    /// <summary>
    /// An empty string, not null. The field layout comes from GetProperties instead.
    /// </summary>
    public string Schema => "";
}
