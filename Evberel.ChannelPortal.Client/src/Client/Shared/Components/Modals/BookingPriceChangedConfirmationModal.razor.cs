/*
 * Tells the user that a booking's prices have changed. It shows a bold heading with the old and
 * new totals, one line per product with its past and current price, and a single Close button.
 * Close calls Cancel on the cascaded ModalInstance, so nothing is passed back through Close.
 * BookingProductPriceChangeSummaries is declared nullable but is iterated with the null-forgiving
 * operator, so a caller must always supply a list, even an empty one.
 */
using Evberel.ChannelPortal.ViewModel.Shared.Models;
using Evberel.ChannelPortal.Components.Client;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.Extensions.Localization;


namespace Evberel.ChannelPortal.Client.Shared.Components.Modals;

public class BookingPriceChangedConfirmationModal : ComponentBase
{
    [CascadingParameter]
    public ModalInstance? Instance { get; set; }
    [Parameter]
    public decimal PastBookingTotal { get; set; }
    [Parameter]
    public decimal CurrentBookingTotal { get; set; }
    [Parameter]
    public List<BookingProductPriceChangeSummary>? BookingProductPriceChangeSummaries { get; set; }
    [Inject]
    private IStringLocalizer<BookingPriceChangedConfirmationModal> _localizer { get; set; } = null!;

    private void Close()
    {
        Instance!.Cancel();
    }

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenComponent<Text>(0);
        builder.AddAttribute(1, "Typography", Typography.H6);
        builder.AddAttribute(2, "Class", "fw-bold mb-3");
        // Both totals are formatted with the "0.00" pattern under the current culture, so 12.5
        // becomes 12.50; the dollar sign belongs to the localized text, not to the number.
        builder.AddAttribute(3, "ChildContent", (RenderFragment)(content =>
            content.AddContent(4, _localizer["Prices changed for booking, total: was ${0} now ${1}",
                PastBookingTotal.ToString("0.00"), CurrentBookingTotal.ToString("0.00")].Value)));
        builder.CloseComponent();

        // If the list is empty, no product rows are rendered and only the heading and the Close
        // button remain.
        foreach (var productPriceChangeSummary in BookingProductPriceChangeSummaries!)
        {
            builder.OpenElement(5, "div");
            builder.OpenComponent<Text>(6);
            // Product prices are passed as they are, so how they appear depends on their own
            // type's default formatting inside the localized string.
            builder.AddAttribute(7, "ChildContent", (RenderFragment)(content =>
                content.AddContent(8, _localizer["{0}: was ${1} now ${2}",
                    productPriceChangeSummary.ProductName, productPriceChangeSummary.PastPrice, productPriceChangeSummary.CurrentPrice].Value)));
            builder.CloseComponent();
            builder.CloseElement();
        }

        builder.OpenComponent<ModalActions>(9);
        builder.AddAttribute(10, "ChildContent", (RenderFragment)(actions =>
        {
            actions.OpenElement(11, "div");
            actions.AddAttribute(12, "class", "d-flex flex-row justify-content-between align-items-center my-2 align-self-end gap-2");
            actions.OpenElement(13, "div");
            actions.AddAttribute(14, "class", "d-flex flex-row gap-2 ");

            actions.OpenComponent<Button>(15);
            actions.AddAttribute(16, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, Close));
            actions.AddAttribute(17, "ChildContent", (RenderFragment)(label => label.AddContent(18, _localizer["Close"].Value)));
            actions.CloseComponent();

            actions.CloseElement();
            actions.CloseElement();
        }));
        builder.CloseComponent();
    }
}
