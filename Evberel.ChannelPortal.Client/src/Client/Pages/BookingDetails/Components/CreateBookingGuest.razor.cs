/*
 * Renders one guest of a booking being created as a collapsible accordion panel. The header holds
 * the guest's name, age and date of birth, an optional primary-contact chip and edit and delete
 * buttons, and the body is a table with one row per booked product line. The component holds no
 * booking state of its own: each user action (edit, delete, remove line, reserve, change quantity,
 * quantity exceeded, toggle) is raised through an EventCallback parameter, and the parent applies
 * it and re-renders with new parameters. The accordion reference captured during rendering is what
 * lets Collapse, Expand, IsExpanded and the header click reach the accordion. The body table is
 * built only when the guest has at least one product line, and otherwise expansion is disabled
 * through DisableExpansion.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using Evberel.ChannelPortal.Components.Client;
using Evberel.ChannelPortal.ViewModel.Shared.Models;
using Evberel.ChannelPortal.ViewModel.Shared.Models.EProduct;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.Extensions.Localization;
using TraderX.Core.Essentials.Shared.Services;

namespace Evberel.ChannelPortal.Client.Pages.BookingDetails.Components
{
    /// <summary>
    /// Builds its markup by hand in BuildRenderTree with fixed sequence numbers. Blazor's diffing
    /// compares frames by these numbers, so each builder call keeps its own constant number even
    /// when a branch is skipped, and a new call needs a number not already used in this file.
    /// </summary>
    public class CreateBookingGuest : ComponentBase
    {
        /// <summary>
        /// SVG path markup handed to the primary-contact chip as its Icon. EditIcon and DeleteIcon
        /// below are passed as IconButton Markup in the same way: EditIcon for guest edit and
        /// reservation edit, DeleteIcon for guest delete and line removal.
        /// </summary>
        private const string StarIcon = "<path fill=\"currentColor\" d=\"M16.23 18 12 15.45 7.77 18l1.12-4.81-3.73-3.23 4.92-.42L12 5l1.92 4.53 4.92.42-3.73 3.23L16.23 18ZM12 2C6.47 2 2 6.5 2 12A10 10 0 1 0 12 2Z\"/>";
        private const string EditIcon = "<path fill=\"currentColor\" d=\"m13.97 7.667 1.188 1.2-11.47 11.577H2.526V19.27L13.97 7.667ZM18.518 0c-.316 0-.644.128-.884.37L15.322 2.71 20.06 7.5l2.311-2.339c.493-.498.493-1.329 0-1.801L19.416.37A1.233 1.233 0 0 0 18.518 0ZM13.97 4.076 0 18.208V23h4.737l13.97-14.132-4.737-4.792Z\"/>";
        private const string DeleteIcon = "<path fill=\"currentColor\" d=\"M18 4.32v.24h4c.265 0 .52.101.707.281.188.18.293.424.293.679a.941.941 0 0 1-.293.679c-.187.18-.442.281-.707.281h-1.5v13.44c0 .891-.369 1.746-1.025 2.376A3.575 3.575 0 0 1 17 23.28H7a3.575 3.575 0 0 1-2.475-.984A3.293 3.293 0 0 1 3.5 19.92V6.48H2c-.265 0-.52-.101-.707-.281A.94.94 0 0 1 1 5.52c0-.255.105-.499.293-.679.187-.18.442-.281.707-.281h4V3.12c0-.573.237-1.122.659-1.527A2.298 2.298 0 0 1 8.25.96h7.5c.597 0 1.169.228 1.591.633.422.405.659.954.659 1.527v1.2Zm-2-1.2v-.24H8v1.68h8V3.12Zm2.5 3.6v-.24h-13v13.44c0 .382.158.748.44 1.018.28.27.662.422 1.06.422h10c.398 0 .78-.152 1.06-.422.282-.27.44-.636.44-1.018V6.72Z\" />";

        /// <summary>
        /// Set by the component reference capture in BuildRenderTree and null until the accordion
        /// has been created, which is why Collapse and Expand check it before use.
        /// </summary>
        private StackablePrimaryAccordion _stackableAccordion;

        /// <summary>
        /// Guest whose header and product lines are shown; a null Guest renders nothing at all.
        /// </summary>
        [Parameter] public BookingGuestDetail Guest { get; set; }
        /// <summary>
        /// When true, the header shows the primary-contact chip after the age text.
        /// </summary>
        [Parameter] public bool IsPrimaryContact { get; set; }
        /// <summary>
        /// Only Draft is treated specially: in a Draft booking every quantity is editable, and
        /// otherwise only lines flagged NewLine are.
        /// </summary>
        [Parameter] public BookingStatus BookingStatus { get; set; }
        /// <summary>
        /// Raised with Guest.Reference from the header edit button; DeleteGuest below is raised the
        /// same way from the delete button.
        /// </summary>
        [Parameter] public EventCallback<Guid> EditGuest { get; set; }
        [Parameter] public EventCallback<Guid> DeleteGuest { get; set; }
        /// <summary>
        /// Receives the line's BasketLineReference when that row's delete button is clicked.
        /// </summary>
        [Parameter] public EventCallback<string> RemoveProduct { get; set; }
        /// <summary>
        /// Receives the line's CoreProductId from both the Reserve button and the edit icon shown
        /// next to Reserved.
        /// </summary>
        [Parameter] public EventCallback<int> ReservationLinkClicked { get; set; }
        /// <summary>
        /// Forwards the quantity input's exceeded event paired with the line's BasketLineReference,
        /// so the parent can tell which line hit its limit.
        /// </summary>
        [Parameter] public EventCallback<(QuantityExceededEvent Event, string Reference)> ValueExceeded { get; set; }
        /// <summary>
        /// Carries the new quantity together with the line object; this component never writes the
        /// value into product.Quantity itself.
        /// </summary>
        [Parameter] public EventCallback<(decimal NewValue, BookingProductDetail Product)> QuantityChanged { get; set; }
        [Parameter] public EventCallback OnExpandChanged { get; set; }
        /// <summary>
        /// Catalogue used to check whether a line's product still exists and to look up variant
        /// purchase limits; it must be non-null whenever the body renders.
        /// </summary>
        [Parameter] public List<EProductResponse> Products { get; set; }

        /// <summary>
        /// Flattens the variants of every product into one list. Because it is a computed property,
        /// it is rebuilt on each read, and that happens once per editable quantity row.
        /// </summary>
        private List<EProductVariantResponse> _productVariants => Products.SelectMany<EProductResponse, EProductVariantResponse>((EProductResponse p) => p.EProductVariantInfos).ToList();

        /// <summary>
        /// Formats the header date of birth, and formats the unit price and line total as currency.
        /// </summary>
        [Inject] private ICultureProvider _cultureProvider { get; set; }
        [Inject] private IStringLocalizer<CreateBookingGuest> _localizer { get; set; }

        /// <summary>
        /// True when the captured accordion reports expanded, or when the guest has no product
        /// lines (null or empty list), so a guest without lines always counts as expanded. Before
        /// the first render the reference is null and only the product check decides: with two
        /// lines the result is false, and with none it is true.
        /// </summary>
        public bool IsExpanded => _stackableAccordion?.IsExpanded == true || Guest.ProductDetails == null || !Guest.ProductDetails.Any();

        /// <summary>
        /// Collapses the accordion and re-renders; it does nothing if called before the reference
        /// has been captured.
        /// </summary>
        public void Collapse()
        {
            if (_stackableAccordion != null)
            {
                _stackableAccordion.Collapse();
                StateHasChanged();
            }
        }

        /// <summary>
        /// Same guard as Collapse: it is a no-op until the accordion reference exists.
        /// </summary>
        public void Expand()
        {
            if (_stackableAccordion != null)
            {
                _stackableAccordion.Expand();
                StateHasChanged();
            }
        }

        /// <summary>
        /// Bridges the accordion's Toggled callback to the OnExpandChanged parameter so the parent
        /// hears of every toggle.
        /// </summary>
        private async void HandleOnExpandChanged()
        {
            await OnExpandChanged.InvokeAsync();
        }

        /// <summary>
        /// Wraps the whole guest in a StackablePrimaryAccordion and hands it the header and body as
        /// render fragments built by the two methods below.
        /// </summary>
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            if (Guest == null)
            {
                return;
            }

            // Example: a guest with three lines gets InitiallyExpanded true and DisableExpansion
            // false. A guest with an empty or null list gets InitiallyExpanded false and
            // DisableExpansion true, which matches BuildBody's early return.
            bool hasProducts = Guest.ProductDetails != null && Guest.ProductDetails.Any();

            builder.OpenComponent<StackablePrimaryAccordion>(0);
            builder.AddAttribute(1, "LastAccordion", true);
            builder.AddAttribute(2, "InitiallyExpanded", hasProducts);
            builder.AddAttribute(3, "DisableExpansion", !hasProducts);
            builder.AddAttribute(4, "Toggled", EventCallback.Factory.Create(this, HandleOnExpandChanged));
            builder.AddAttribute(5, "Header", (RenderFragment)BuildHeader);
            // Body starts at sequence 43 because 6 to 42 belong to BuildHeader. Body frames run up
            // to 223, so the reference capture takes 224.
            builder.AddAttribute(43, "Body", (RenderFragment)BuildBody);
            // Stores the accordion instance so that Collapse, Expand, IsExpanded and the header
            // click handler can call it.
            builder.AddComponentReferenceCapture(224, value => _stackableAccordion = (StackablePrimaryAccordion)value);
            builder.CloseComponent();
        }

        /// <summary>
        /// Builds the header row: a clickable name area that toggles the accordion, followed by the
        /// edit and delete buttons.
        /// </summary>
        private void BuildHeader(RenderTreeBuilder builder)
        {
            builder.OpenElement(6, "div");
            builder.AddAttribute(7, "class", "d-flex gap-3 py-2");
            // Stops clicks anywhere in the header, including on the edit and delete buttons, from
            // being passed on to handlers above this div.
            builder.AddEventStopPropagationAttribute(8, "onclick", true);

            builder.OpenElement(10, "div");
            builder.AddAttribute(11, "class", "d-flex flex-grow-1 align-items-center");
            // The ToggleExpanded method group is bound when the header renders, so
            // _stackableAccordion must already be assigned by then. Only this inner div toggles;
            // the buttons after it do not.
            builder.AddAttribute(12, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, _stackableAccordion.ToggleExpanded));

            builder.OpenComponent<Text>(14);
            builder.AddAttribute(15, "Typography", Typography.Body2);
            builder.AddAttribute(16, "Class", "text-font-secondary");
            builder.AddAttribute(17, "DisableMargin", true);
            builder.AddAttribute(18, "ChildContent", (RenderFragment)(content => content.AddContent(19, Guest.FullName)));
            builder.CloseComponent();

            builder.OpenComponent<Text>(21);
            builder.AddAttribute(22, "Typography", Typography.Body2);
            builder.AddAttribute(23, "Class", "ms-2 text-font-secondary");
            builder.AddAttribute(24, "DisableMargin", true);
            // The localized pattern takes the age as argument 0 and the formatted date as argument
            // 1. For an age of 34, the text reads "- ", then the formatted date, then "(Age 34)".
            builder.AddAttribute(25, "ChildContent", (RenderFragment)(content => content.AddContent(26,
                _localizer["- {1} (Age {0})", DateTimeExtensions.CalculateAge(Guest.DateOfBirth), _cultureProvider.FormatDate(Guest.DateOfBirth, "d")].Value)));
            builder.CloseComponent();

            if (IsPrimaryContact)
            {
                builder.OpenElement(27, "div");
                builder.AddAttribute(28, "class", "ms-4");
                builder.OpenComponent<Chip>(30);
                builder.AddAttribute(31, "DisplayValue", _localizer["PRIMARY CONTACT"].Value);
                builder.AddAttribute(32, "Icon", StarIcon);
                builder.AddAttribute(33, "IconSize", 20);
                builder.AddAttribute(34, "Size", ChipSize.Small);
                builder.CloseComponent();
                builder.CloseElement();
            }

            // Closes the name div, so the two buttons that follow stay outside the toggle area.
            builder.CloseElement();

            builder.OpenComponent<IconButton>(36);
            builder.AddAttribute(37, "Markup", EditIcon);
            // Passes the guest's Reference so the parent knows which guest to edit; the delete
            // button does the same.
            builder.AddAttribute(38, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, () => EditGuest.InvokeAsync(Guest.Reference)));
            builder.CloseComponent();

            builder.OpenComponent<IconButton>(40);
            builder.AddAttribute(41, "Markup", DeleteIcon);
            builder.AddAttribute(42, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, () => DeleteGuest.InvokeAsync(Guest.Reference)));
            builder.CloseComponent();

            builder.CloseElement();
        }

        /// <summary>
        /// Builds the product table: a header row of column titles, then one row per product line
        /// with that line's own errors, then the guest-level errors.
        /// </summary>
        private void BuildBody(RenderTreeBuilder builder)
        {
            // Mirrors DisableExpansion: with no lines nothing is emitted, not even the table
            // container.
            if (Guest.ProductDetails == null || !Guest.ProductDetails.Any())
            {
                return;
            }

            builder.OpenElement(44, "div");
            builder.AddAttribute(45, "class", "create-booking-guest__product-table");

            builder.OpenElement(47, "div");
            // The header columns have widths 3, 2, 2, 2, 1, 1 and 1, twelve in all. The last,
            // empty column lines up with each row's delete button.
            builder.AddAttribute(48, "class", "create-booking-guest__product-table__header row");

            builder.OpenElement(50, "div");
            builder.AddAttribute(51, "class", "d-flex align-self-center col-3");
            builder.OpenComponent<Text>(53);
            builder.AddAttribute(54, "DisableMargin", true);
            builder.AddAttribute(55, "Typography", Typography.Body2);
            builder.AddAttribute(56, "Class", "text-font-secondary");
            builder.AddAttribute(57, "ChildContent", (RenderFragment)(content => content.AddContent(58, _localizer["Product"].Value)));
            builder.CloseComponent();
            builder.CloseElement();

            builder.OpenElement(60, "div");
            builder.AddAttribute(61, "class", "d-flex align-self-center col-2");
            builder.OpenComponent<Text>(63);
            builder.AddAttribute(64, "DisableMargin", true);
            builder.AddAttribute(65, "Typography", Typography.Body2);
            builder.AddAttribute(66, "Class", "text-font-secondary");
            builder.AddAttribute(67, "ChildContent", (RenderFragment)(content => content.AddContent(68, _localizer["Age Range"].Value)));
            builder.CloseComponent();
            builder.CloseElement();

            builder.OpenElement(70, "div");
            builder.AddAttribute(71, "class", "d-flex align-self-center col-2");
            builder.OpenComponent<Text>(73);
            builder.AddAttribute(74, "DisableMargin", true);
            builder.AddAttribute(75, "Typography", Typography.Body2);
            builder.AddAttribute(76, "Class", "text-font-secondary");
            builder.AddAttribute(77, "ChildContent", (RenderFragment)(content => content.AddContent(78, _localizer["Reservation"].Value)));
            builder.CloseComponent();
            builder.CloseElement();

            builder.OpenElement(80, "div");
            builder.AddAttribute(81, "class", "d-flex align-self-center col-2 text-center");
            builder.OpenComponent<Text>(83);
            builder.AddAttribute(84, "DisableMargin", true);
            builder.AddAttribute(85, "Typography", Typography.Body2);
            builder.AddAttribute(86, "Class", "text-font-secondary");
            builder.AddAttribute(87, "ChildContent", (RenderFragment)(content => content.AddContent(88, _localizer["Quantity"].Value)));
            builder.CloseComponent();
            builder.CloseElement();

            builder.OpenElement(90, "div");
            builder.AddAttribute(91, "class", "d-flex align-self-center col-1 text-end");
            builder.OpenComponent<Text>(93);
            builder.AddAttribute(94, "DisableMargin", true);
            builder.AddAttribute(95, "Typography", Typography.Body2);
            builder.AddAttribute(96, "Class", "text-font-secondary");
            builder.AddAttribute(97, "ChildContent", (RenderFragment)(content => content.AddContent(98, _localizer["Price"].Value)));
            builder.CloseComponent();
            builder.CloseElement();

            builder.OpenElement(100, "div");
            builder.AddAttribute(101, "class", "d-flex align-self-center col-1 text-end");
            builder.OpenComponent<Text>(103);
            builder.AddAttribute(104, "DisableMargin", true);
            builder.AddAttribute(105, "Typography", Typography.Body2);
            builder.AddAttribute(106, "Class", "text-font-secondary");
            builder.AddAttribute(107, "ChildContent", (RenderFragment)(content => content.AddContent(108, _localizer["Total"].Value)));
            builder.CloseComponent();
            builder.CloseElement();

            builder.AddMarkupContent(109, "<div class=\"d-flex align-self-center col-1\"></div>");
            builder.CloseElement();

            // Each lambda below captures the loop variable product. C# gives each foreach
            // iteration a fresh variable, so every row's callbacks act on their own line. Rows
            // carry no key, so Blazor diffing matches them by position.
            foreach (var product in Guest.ProductDetails)
            {
                // A line whose EProductId matches no product in Products still renders fully, with
                // an extra warning caption under its name.
                bool isAvailable = Products.Any(p => p.Id == product.EProductId);

                builder.OpenElement(110, "div");
                builder.AddAttribute(111, "class", "create-booking-guest__product-table__row");

                builder.OpenElement(113, "div");
                builder.AddAttribute(114, "class", "col-13 row create-booking-guest__product-table__row--height");

                builder.OpenElement(116, "div");
                builder.AddAttribute(117, "class", "d-flex flex-column align-self-center col-3");
                builder.OpenComponent<Text>(119);
                builder.AddAttribute(120, "Class", "text-font-secondary");
                builder.AddAttribute(121, "DisableMargin", true);
                builder.AddAttribute(122, "ChildContent", (RenderFragment)(content => content.AddContent(123, product.ProductFullName)));
                builder.CloseComponent();
                if (!isAvailable)
                {
                    builder.OpenComponent<Text>(124);
                    builder.AddAttribute(125, "Class", "evberel-text--danger text-font-secondary");
                    builder.AddAttribute(126, "Typography", Typography.Caption);
                    builder.AddAttribute(127, "ChildContent", (RenderFragment)(content => content.AddContent(128, _localizer["(Product no longer available.)"].Value)));
                    builder.CloseComponent();
                }
                builder.CloseElement();

                builder.OpenElement(130, "div");
                builder.AddAttribute(131, "class", "d-flex align-self-center col-2");
                builder.OpenComponent<Text>(133);
                builder.AddAttribute(134, "Class", "text-font-secondary");
                builder.AddAttribute(135, "DisableMargin", true);
                builder.AddAttribute(136, "ChildContent", (RenderFragment)(content => content.AddContent(137, product.AgeRange)));
                builder.CloseComponent();
                builder.CloseElement();

                builder.OpenElement(139, "div");
                builder.AddAttribute(140, "class", "d-flex align-self-center col-2");
                // Lines that do not require reservations leave this column empty.
                if (product.RequiresReservations)
                {
                    // Shows Reserved only when reservations exist and all of them are completed. A
                    // line with no reservations, or with some still open, gets the Reserve button
                    // instead. Both paths raise ReservationLinkClicked with CoreProductId.
                    if (product.HasReservations && product.AllReservationsCompleted)
                    {
                        builder.OpenComponent<Text>(142);
                        builder.AddAttribute(143, "Typography", Typography.Label);
                        builder.AddAttribute(144, "Class", "evberel-text--primary text-font-secondary");
                        builder.AddAttribute(145, "ChildContent", (RenderFragment)(content => content.AddContent(146, _localizer["Reserved"].Value)));
                        builder.CloseComponent();

                        builder.OpenComponent<IconButton>(147);
                        builder.AddAttribute(148, "Markup", EditIcon);
                        builder.AddAttribute(149, "IconClass", "mx-2");
                        builder.AddAttribute(150, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, () => ReservationLinkClicked.InvokeAsync(product.CoreProductId)));
                        builder.AddAttribute(151, "Size", 16);
                        builder.CloseComponent();
                    }
                    else
                    {
                        builder.OpenComponent<Button>(152);
                        builder.AddAttribute(153, "Size", ButtonSize.Small);
                        builder.AddAttribute(154, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, () => ReservationLinkClicked.InvokeAsync(product.CoreProductId)));
                        builder.AddAttribute(155, "ChildContent", (RenderFragment)(content => content.AddContent(156, _localizer["Reserve"].Value)));
                        builder.CloseComponent();
                    }
                }
                builder.CloseElement();

                builder.OpenElement(158, "div");
                builder.AddAttribute(159, "class", "d-flex align-self-center col-2");
                // Quantity is read-only for lines already on a non-draft booking; lines in draft
                // bookings and lines flagged NewLine get an editor.
                if (BookingStatus != BookingStatus.Draft && !product.NewLine)
                {
                    builder.OpenElement(161, "div");
                    builder.AddAttribute(162, "class", "text-center");
                    builder.OpenComponent<Text>(164);
                    builder.AddAttribute(165, "Class", "text-font-secondary");
                    builder.AddAttribute(166, "DisableMargin", true);
                    // Convert.ToInt32 rounds a decimal to the nearest integer with ties to even,
                    // so 2.5 shows as 2 and 3.5 shows as 4.
                    builder.AddAttribute(167, "ChildContent", (RenderFragment)(content => content.AddContent(168, Convert.ToInt32(product.Quantity))));
                    builder.CloseComponent();
                    builder.CloseElement();
                }
                else
                {
                    // Looks up the line's variant across all products' variants; the result is
                    // null when no variant has that id.
                    var selectedVariant = _productVariants.FirstOrDefault(p => p.Id == product.VariantId);

                    builder.OpenComponent<EditForm>(169);
                    // The form's model is the boxed quantity value, not the line object. The bound
                    // value and change handling go through the input's attributes below.
                    builder.AddAttribute(170, "Model", product.Quantity);
                    builder.AddAttribute(171, "ChildContent", (RenderFragment<EditContext>)(context => form =>
                    {
                        form.OpenComponent<QuantityInput<decimal>>(172);
                        // With no matching variant, both Min and Max fall back to 1, so the bounds
                        // allow only the value 1.
                        form.AddAttribute(173, "Min", (decimal?)(selectedVariant?.MinPurchaseLimit ?? 1));
                        form.AddAttribute(174, "Max", (decimal?)(selectedVariant?.MaxPurchaseLimit ?? 1));
                        form.AddAttribute(175, "Value", product.Quantity);
                        // The callback only reports the new value. The shown value changes only
                        // when the parent updates product.Quantity and re-renders.
                        form.AddAttribute(176, "ValueChanged", EventCallback.Factory.Create<decimal>(this, value => QuantityChanged.InvokeAsync((value, product))));
                        form.AddAttribute(177, "ValueExceeded", EventCallback.Factory.Create<QuantityExceededEvent>(this, exceeded => ValueExceeded.InvokeAsync((exceeded, product.BasketLineReference))));
                        // Gives the input an expression pointing at product.Quantity, which Blazor
                        // form inputs use to identify the field they are bound to.
                        form.AddAttribute(178, "ValueExpression", (Expression<Func<decimal>>)(() => product.Quantity));
                        form.AddAttribute(179, "Size", EditorSize.Small);
                        form.CloseComponent();
                    }));
                    builder.CloseComponent();
                }
                builder.CloseElement();

                builder.OpenElement(181, "div");
                builder.AddAttribute(182, "class", "d-flex align-self-center col-1 text-end");
                builder.OpenComponent<Text>(184);
                builder.AddAttribute(185, "Class", "text-font-tertiary");
                builder.AddAttribute(186, "DisableMargin", true);
                // Unit price here and line total in the next column are taken as given from the
                // line and only formatted; neither is recomputed from the quantity.
                builder.AddAttribute(187, "ChildContent", (RenderFragment)(content => content.AddContent(188, _cultureProvider.FormatCurrency(product.UnitPrice))));
                builder.CloseComponent();
                builder.CloseElement();

                builder.OpenElement(190, "div");
                builder.AddAttribute(191, "class", "d-flex align-self-center col-1 text-end");
                builder.OpenComponent<Text>(193);
                builder.AddAttribute(194, "Class", "text-font-tertiary");
                builder.AddAttribute(195, "DisableMargin", true);
                builder.AddAttribute(196, "ChildContent", (RenderFragment)(content => content.AddContent(197, _cultureProvider.FormatCurrency(product.LineTotal))));
                builder.CloseComponent();
                builder.CloseElement();

                builder.OpenElement(199, "div");
                builder.AddAttribute(200, "class", "d-flex align-self-center col-1");
                builder.OpenElement(202, "div");
                builder.AddAttribute(203, "class", "d-flex gap-2");
                builder.OpenComponent<IconButton>(205);
                // Removal is keyed by BasketLineReference, the same key that ValueExceeded sends,
                // while QuantityChanged receives the whole line.
                builder.AddAttribute(206, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, () => RemoveProduct.InvokeAsync(product.BasketLineReference)));
                builder.AddAttribute(207, "Markup", DeleteIcon);
                builder.CloseComponent();
                builder.CloseElement();
                builder.CloseElement();

                builder.CloseElement();

                // Line errors render inside the line's own row container, below its cells, as one
                // caption per message.
                if (product.Errors != null && product.Errors.Any())
                {
                    builder.OpenElement(208, "div");
                    builder.AddAttribute(209, "class", "col-13 row pt-0");
                    foreach (var error in product.Errors)
                    {
                        builder.OpenComponent<Text>(211);
                        builder.AddAttribute(212, "Class", "evberel-text--danger text-font-secondary");
                        builder.AddAttribute(213, "Typography", Typography.Caption);
                        builder.AddAttribute(214, "ChildContent", (RenderFragment)(content => content.AddContent(215, error)));
                        builder.CloseComponent();
                    }
                    builder.CloseElement();
                }

                builder.CloseElement();
            }

            // Guest-level errors come after all the rows and stay inside the table container,
            // which is closed at the end of the method.
            if (Guest.Errors != null && Guest.Errors.Any())
            {
                builder.OpenElement(216, "div");
                builder.AddAttribute(217, "class", "col-12 row pt-0");
                foreach (var error in Guest.Errors)
                {
                    builder.OpenComponent<Text>(219);
                    builder.AddAttribute(220, "Class", "evberel-text--danger text-font-secondary");
                    builder.AddAttribute(221, "Typography", Typography.Caption);
                    builder.AddAttribute(222, "ChildContent", (RenderFragment)(content => content.AddContent(223, error)));
                    builder.CloseComponent();
                }
                builder.CloseElement();
            }

            builder.CloseElement();
        }
    }
}
