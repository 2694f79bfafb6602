/*
 * Renders a "Choose Product" heading and one accordion per product category, each listing its
 * products as selectable items, but only when the category list is non-empty. Categories and
 * products are sorted so that entries without a DisplayOrder come first, and the rest follow in
 * ascending DisplayOrder. Selecting an item passes its product up through the ProductSelected
 * callback.
 */
using Evberel.ChannelPortal.Client.State.Booking;
using Evberel.ChannelPortal.Components.Client;
using Evberel.ChannelPortal.ViewModel.Shared.Models.EProduct;
using Evberel.ChannelPortal.ViewModel.Shared.Models.Product;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.Extensions.Localization;

namespace Evberel.ChannelPortal.Client.Pages.Bookings.Components
{
    public class CreateBookingProductList : ComponentBase
    {
        [Parameter]
        public List<ECategoryProductResponse>? CategoryProducts { get; set; }

        [Parameter]
        public EventCallback<EProductResponse> ProductSelected { get; set; }

        [Inject]
        private IStringLocalizer<CreateBookingProductList> _localizer { get; set; } = null!;

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            // A null or empty list renders nothing at all, not even the heading.
            if (CategoryProducts != null && CategoryProducts.Any())
            {
                builder.OpenElement(0, "div");
                builder.OpenComponent<Text>(1);
                builder.AddAttribute(2, "Typography", Typography.H5);
                builder.AddAttribute(3, "Class", "evberel-text--primary");
                builder.AddAttribute(4, "ChildContent", (RenderFragment)(title =>
                    title.AddContent(5, _localizer["Choose Product"].Value)));
                builder.CloseComponent();
                builder.CloseElement();

                builder.OpenElement(6, "div");
                // OrderBy on HasValue puts false before true, so items without a DisplayOrder come
                // first; ThenBy then sorts the rest, for example orders null, 2, 1 come out as
                // null, 1, 2.
                foreach (var productCategory in CategoryProducts
                             .OrderBy(pc => pc.DisplayOrder.HasValue)
                             .ThenBy(pc => pc.DisplayOrder))
                {
                    // This is a deferred query, so it is sorted and enumerated when the Body
                    // fragment renders, not at this point.
                    var products = productCategory.EProductResponses
                        .OrderBy(p => p.DisplayOrder.HasValue)
                        .ThenBy(p => p.DisplayOrder);

                    builder.OpenComponent<StackablePrimaryAccordion>(7);
                    // Inside this branch the list is already known to be non-null and non-empty,
                    // so this evaluates to false here.
                    builder.AddAttribute(8, "DisableExpansion", CategoryProducts == null || !CategoryProducts.Any());
                    // Marks only the final category by reference, so the accordion can style the
                    // end of the stack. This compares against the last item in the order rendered.
                    builder.AddAttribute(9, "LastAccordion", ReferenceEquals(productCategory, CategoryProducts.OrderBy(pc => pc.DisplayOrder.HasValue).ThenBy(pc => pc.DisplayOrder).Last()));
                    builder.AddAttribute(10, "Header", (RenderFragment)(header =>
                    {
                        header.OpenElement(11, "span");
                        header.AddAttribute(12, "class", "align-content-start");
                        header.AddContent(13, productCategory.Name);
                        header.CloseElement();
                    }));
                    builder.AddAttribute(14, "Body", (RenderFragment)(body =>
                    {
                        if (products != null && products.Any())
                        {
                            foreach (var subProduct in products)
                            {
                                body.OpenComponent<ProductAccordionItem>(15);
                                body.AddAttribute(16, "ProductName", $"{subProduct.Name}");
                                body.AddAttribute(17, "ProductId", subProduct.Id.ToString());
                                // Each loop iteration gets a fresh subProduct variable, so every
                                // item's callback forwards its own product.
                                body.AddAttribute(18, "OnSelectItem",
                                    EventCallback.Factory.Create(this, () => HandleProductSelected(subProduct)));
                                body.CloseComponent();
                            }
                        }
                    }));
                    builder.CloseComponent();
                }
                builder.CloseElement();
            }
        }

        /// <summary>
        /// Awaits the parent's handler; EventCallback invocation completes without doing anything
        /// when the parent bound no handler.
        /// </summary>
        private async Task HandleProductSelected(EProductResponse p) =>
            await ProductSelected.InvokeAsync(p);
    }
}
