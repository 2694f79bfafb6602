/*
 * Derives an icon class from the parent-set Active flag; SelectItem only forwards to the parent's
 * OnSelectItem callback and never changes Active itself.
 */
using Microsoft.AspNetCore.Components;

namespace Evberel.ChannelPortal.Components.Client;

public partial class ProductAccordionItem
{
    [Parameter]
    public string ProductName { get; set; } = null!;

    [Parameter]
    public string ProductId { get; set; } = null!;

    [Parameter]
    public bool Active { get; set; } = false;

    [Parameter]
    public EventCallback OnSelectItem { get; set; }

    private string? _iconClass
    {
        get
        {
            // An inactive item gets an empty string, not null, so no modifier class is added.
            if (!Active)
            {
                return "";
            }

            return "product-accordion-item__icon--active";
        }
    }

    public async Task SelectItem()
    {
        await OnSelectItem.InvokeAsync();
    }
}
