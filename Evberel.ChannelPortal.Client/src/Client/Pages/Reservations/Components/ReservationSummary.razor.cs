/*
 * Renders a summary card that lists each guest in BookingDetails with one stackable accordion per
 * product that requires reservations, and shows that product's reservations inside the accordion.
 * The parent owns the expanded state through ProductsExpanded, keyed by GetProductKey, and is told
 * of every change through UpdateExpandedProducts. The live accordion instances are captured into
 * StackableAccordions during rendering, so the expand/collapse-all button and the Toggled handler
 * can read and drive them. Remove and apply-to-all actions from each ReservationList become
 * request objects that are passed up through the event callback parameters.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Evberel.ChannelPortal.Client.State.Pattern;
using Evberel.ChannelPortal.Client.State.Reservation;
using Evberel.ChannelPortal.Components.Client;
using Evberel.ChannelPortal.Components.Client.Models;
using Evberel.ChannelPortal.ViewModel.Shared.Models;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.Extensions.Localization;

namespace Evberel.ChannelPortal.Client.Pages.Reservations.Components
{
    public class ReservationSummary : ComponentBase
    {
        /// <summary>
        /// SVG path markup passed as is to the Icon component shown beside each guest's name.
        /// </summary>
        private const string GuestIconMarkup = "<path fill=\"currentColor\" fill-rule=\"evenodd\" d=\"M12 12c3 0 5-2 5-5s-2-5-5-5-5 2-5 5 2 5 5 5ZM3 22c0-5 4-8 9-8s9 3 9 8H3Z\" clip-rule=\"evenodd\"/>";

        [Inject]
        private ReservationService _reservationService { get; set; }

        [Inject]
        private GlobalServiceLayer _globalServiceLayer { get; set; }

        [Parameter]
        public EventCallback<ReleaseReservationRequest> OnRemoveReservation { get; set; }

        [Parameter]
        public EventCallback<ApplyReservationToAllRequest> OnApplyReservationToAll { get; set; }

        [Parameter]
        public EventCallback<ReleaseAllReservationsRequest> OnRemoveAllReservations { get; set; }

        /// <summary>
        /// Must hold a key, built by GetProductKey, for every guest/product pair that is rendered,
        /// because the render reads it with the indexer and would throw KeyNotFoundException for a
        /// missing pair.
        /// </summary>
        [Parameter]
        public Dictionary<string, bool> ProductsExpanded { get; set; } = new Dictionary<string, bool>();

        /// <summary>
        /// Carries the product key and the accordion's new expanded state, so the parent can keep
        /// ProductsExpanded in step.
        /// </summary>
        [Parameter]
        public EventCallback<(string ProductKey, bool IsExpanded)> UpdateExpandedProducts { get; set; }

        [Parameter]
        public ViewModel.Shared.Models.BookingDetails BookingDetails { get; set; }

        /// <summary>
        /// Filled by component reference capture as accordions render, and overwritten per key on
        /// each render. It is empty until the first render completes.
        /// </summary>
        private Dictionary<string, StackablePrimaryAccordion> StackableAccordions = new Dictionary<string, StackablePrimaryAccordion>();

        [Inject]
        IStringLocalizer<ReservationSummary> _localizer { get; set; }

        /// <summary>
        /// Hand-built render tree; the sequence numbers are fixed per source position, so the guest
        /// and product loops reuse the same numbers on every iteration, and the renderer diffs them
        /// by position.
        /// </summary>
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenComponent<TextCard>(0);
            builder.AddAttribute(1, "Class", "col-3 d-flex flex-column gap-3");
            builder.AddAttribute(2, "Variant", EvberelTextCardColorVariants.Secondary);
            builder.AddAttribute(3, "CardContent", (RenderFragment)(card =>
            {
                card.OpenComponent<Text>(4);
                card.AddAttribute(5, "Typography", Typography.H4);
                card.AddAttribute(6, "Class", "text-center");
                card.AddAttribute(7, "ChildContent", (RenderFragment)(title => title.AddContent(8, _localizer["Reservation Summary"].Value)));
                card.CloseComponent();

                card.AddMarkupContent(9, "\r\n        ");
                card.OpenElement(10, "div");
                card.OpenComponent<Button>(11);
                card.AddAttribute(12, "Outlined", true);
                card.AddAttribute(13, "CssClass", "w-100");
                card.AddAttribute(14, "Size", ButtonSize.Medium);
                card.AddAttribute(15, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, ToggleExpandAll));
                card.AddAttribute(16, "ChildContent", (RenderFragment)(label =>
                {
                    // All on an empty dictionary is true, so before any accordion has been
                    // captured the label reads "Collapse All".
                    var allExpanded = StackableAccordions.All(a => a.Value.IsExpanded);
                    label.AddContent(17, allExpanded ? _localizer["Collapse All"].Value : _localizer["Expand All"].Value);
                }));
                card.CloseComponent();
                card.CloseElement();

                card.AddMarkupContent(18, "\r\n        ");
                card.OpenElement(19, "div");
                card.AddAttribute(20, "class", " d-flex flex-column gap-4");
                // With no BookingDetails the column div stays empty, but the title and toggle
                // button still render.
                if (BookingDetails != null)
                {
                    foreach (var guest in BookingDetails.GuestBookingDetails)
                    {
                        card.OpenElement(21, "div");
                        card.AddAttribute(22, "class", " d-flex flex-column");

                        card.OpenElement(23, "div");
                        card.AddAttribute(24, "class", "d-flex gap-2 mb-3");
                        card.OpenComponent<Icon>(25);
                        card.AddAttribute(26, "Markup", GuestIconMarkup);
                        card.CloseComponent();
                        card.AddMarkupContent(27, "\r\n                            ");
                        card.OpenComponent<Text>(28);
                        card.AddAttribute(29, "Typography", Typography.H5);
                        card.AddAttribute(30, "ChildContent", (RenderFragment)(name => name.AddContent(31, guest.FullName)));
                        card.CloseComponent();
                        card.CloseElement();

                        // Products that do not require reservations get no accordion and no key
                        // lookup.
                        foreach (var product in guest.ProductDetails.Where(p => p.RequiresReservations))
                        {
                            card.OpenComponent<StackablePrimaryAccordion>(32);
                            // Reads IsExpanded from the captured instance after it toggles, so
                            // this relies on the reference capture below having already run for
                            // this key.
                            card.AddAttribute(33, "Toggled", EventCallback.Factory.Create(this, () =>
                                UpdateExpandedProducts.InvokeAsync((GetProductKey(guest, product), StackableAccordions[GetProductKey(guest, product)].IsExpanded))));
                            // LastOrDefault looks at the same filtered products, so the guest's
                            // last accordion gets LastAccordion.
                            card.AddAttribute(34, "LastAccordion", product == guest.ProductDetails.LastOrDefault(p => p.RequiresReservations));
                            card.AddAttribute(35, "DisableBorder", true);
                            // Throws if the parent has not seeded this guest/product key in
                            // ProductsExpanded.
                            card.AddAttribute(36, "InitiallyExpanded", ProductsExpanded[GetProductKey(guest, product)]);
                            card.AddAttribute(37, "Header", (RenderFragment)(header =>
                            {
                                header.OpenComponent<Text>(38);
                                header.AddAttribute(39, "Typography", Typography.Body1);
                                header.AddAttribute(40, "ChildContent", (RenderFragment)(productName => productName.AddContent(41, product.ProductFullName.ToUpper())));
                                header.CloseComponent();
                            }));
                            card.AddAttribute(42, "Body", (RenderFragment)(body =>
                            {
                                // A null or empty reservation list leaves the accordion body
                                // blank.
                                if (product.Reservations != null && product.Reservations.Any())
                                {
                                    body.OpenComponent<ReservationList>(43);
                                    // With exactly one guest on the booking there is no other
                                    // guest to apply to, so apply-to-all is turned off.
                                    body.AddAttribute(44, "DisableApplyToAll", BookingDetails.GuestBookingDetails.Count == 1);
                                    body.AddAttribute(45, "Reservations", product.Reservations);
                                    body.AddAttribute(46, "RemoveReservation", EventCallback.Factory.Create<BookingReservation>(this,
                                        reservation => RemoveGuestsReservation(reservation, BookingDetails.Id, product.BasketLineReference)));
                                    body.AddAttribute(47, "RemoveAllReservations", EventCallback.Factory.Create(this,
                                        () => RemoveAllGuestsReservations(guest, product.BasketLineReference, product.Index)));
                                    body.AddAttribute(48, "ApplyToAllClicked", EventCallback.Factory.Create(this,
                                        () => ApplyGuestsReservationsToAll(guest, product.BasketLineReference, product.Index)));
                                    body.CloseComponent();
                                }
                            }));
                            // Stores the instance under the same key used for ProductsExpanded.
                            // Two products with the same full name for one guest share a key, so
                            // the later one replaces the earlier one here.
                            card.AddComponentReferenceCapture(49, accordion =>
                                StackableAccordions[GetProductKey(guest, product)] = (StackablePrimaryAccordion)accordion);
                            card.CloseComponent();
                        }

                        card.CloseElement();
                    }
                }
                card.CloseElement();
            }));
            builder.CloseComponent();
        }

        /// <summary>
        /// If every captured accordion is expanded, all of them collapse. Any other mix, such as 2
        /// of 3 expanded, expands all of them. Each change is reported to the parent per key. The
        /// InvokeAsync tasks are not awaited, so the loop does not wait for the parent.
        /// </summary>
        private void ToggleExpandAll()
        {
            if (StackableAccordions.All(a => a.Value.IsExpanded))
            {
                foreach (var stackableAccordion in StackableAccordions)
                {
                    stackableAccordion.Value.Collapse();
                    UpdateExpandedProducts.InvokeAsync((stackableAccordion.Key, false));
                }
            }
            else
            {
                foreach (var stackableAccordion in StackableAccordions)
                {
                    stackableAccordion.Value.Expand();
                    UpdateExpandedProducts.InvokeAsync((stackableAccordion.Key, true));
                }
            }
        }

        /// <summary>
        /// Combines the reservation's own id, line index and event id with the booking id, and
        /// passes the product's basket line reference as BookingLineId.
        /// </summary>
        private async Task RemoveGuestsReservation(BookingReservation reservation, string bookingId, string bookingLineReference)
        {
            await OnRemoveReservation.InvokeAsync(new ReleaseReservationRequest
            {
                ReservationId = reservation.ReservationId,
                LineIndex = reservation.Index,
                EventId = reservation.EventId,
                BookingId = bookingId,
                BookingLineId = bookingLineReference
            });
        }

        /// <summary>
        /// Asks the parent to release all of this guest's reservations on one product line,
        /// identified by the guest reference, the basket line and the product's Index, within the
        /// current booking.
        /// </summary>
        private async Task RemoveAllGuestsReservations(BookingGuestDetail guest, string basketLineId, int index)
        {
            await OnRemoveAllReservations.InvokeAsync(new ReleaseAllReservationsRequest
            {
                GuestReference = guest.Reference,
                BookingId = BookingDetails.Id,
                BasketLineId = basketLineId,
                Index = index
            });
        }

        /// <summary>
        /// Builds the same identifying fields as the remove-all request, but raises
        /// OnApplyReservationToAll so the parent can copy this guest's reservations to the other
        /// guests.
        /// </summary>
        private async Task ApplyGuestsReservationsToAll(BookingGuestDetail guest, string basketLineId, int index)
        {
            await OnApplyReservationToAll.InvokeAsync(new ApplyReservationToAllRequest
            {
                GuestReference = guest.Reference,
                BookingId = BookingDetails.Id,
                BasketLineId = basketLineId,
                Index = index
            });
        }

        /// <summary>
        /// Joins the two values with no separator, for example reference "G1" and product "Spa Day"
        /// give "G1Spa Day". The render, Toggled and the reference capture all rebuild the key this
        /// way, so they stay consistent.
        /// </summary>
        private string GetProductKey(BookingGuestDetail guest, BookingProductDetail product)
        {
            return $"{guest.Reference}{product.ProductFullName}";
        }
    }
}
