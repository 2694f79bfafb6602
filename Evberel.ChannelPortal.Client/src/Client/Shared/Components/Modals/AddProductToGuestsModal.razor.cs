/*
 * Builds one editable row per booking guest for adding a single e-product, preselecting each
 * guest's variant and quantity from their existing product lines. The user then changes quantities
 * or variants per guest, or sets one quantity for all rows. On submit, rows with a zero quantity
 * are dropped and the rest become basket requests, which are handed back through the cascaded
 * modal instance. All handlers share and mutate the guestModels list.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Evberel.ChannelPortal.Components.Client;
using Evberel.ChannelPortal.ViewModel.Shared.Models;
using Evberel.ChannelPortal.ViewModel.Shared.Models.EProduct;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.Extensions.Localization;

namespace Evberel.ChannelPortal.Client.Shared.Components.Modals
{
    public partial class AddProductToGuestsModal : ComponentBase
    {
        /// <summary>
        /// Supplied by the enclosing modal; HandleSubmit closes it with the basket requests as its
        /// result.
        /// </summary>
        [CascadingParameter]
        public ModalInstance Instance { get; set; }

        [Parameter]
        public List<BookingGuestDetail> Guests { get; set; }

        [Parameter]
        public EProductResponse Product { get; set; }

        [Parameter]
        public List<ProductVariantsForGuest> Variants { get; set; }
        
        [Parameter]
        public BookingStatus BookingStatus { get; set; }

        /// <summary>
        /// Holds one row per guest, in the order of Guests, built once in OnInitializedAsync and
        /// replaced by the filtered list at submit.
        /// </summary>
        private List<GuestProductEditModel> guestModels { get; set; } = new();
        
        /// <summary>
        /// Keeps the last apply-to-all quantity so ConditionallyApplyToAll can read it after
        /// UpdateAllInputs stores it.
        /// </summary>
        private int _applyToAllValue { get; set; }

        [Inject]
        IStringLocalizer<AddProductToGuestsModal> _localizer { get; set; }

        /// <summary>
        /// Guests, Variants and Product must be set before this runs, because each is read directly
        /// without a null check.
        /// </summary>
        protected override Task OnInitializedAsync()
        {
            // If a guest has no entry in Variants, or no valid variants, defaultVariant is null
            // for that guest.
            guestModels = Guests.Select(guest =>
            {
                //guests variants
                var guestProductVariants = Variants.FirstOrDefault(v => v.GuestReference == guest.Reference)?.ValidVariants;

                //default variant is the variant on the eproduct that is default
                var defaultVariant = Product.EProductVariantInfos.FirstOrDefault(v => v.Id == guestProductVariants?.FirstOrDefault()?.VariantId);

                //try to get correct variant
                int? variantId = null;

                //if the booking is not pending or in progress
                if (BookingStatus is not BookingStatus.Pending and not BookingStatus.InProgress)
                {
                    //try to find the variant on the close booking
                    var basketDetail = guest.ProductDetails.FirstOrDefault(detail => detail.EProductId == Product.Id);
                    // On a closed booking any line for this product counts, and its variant wins
                    // over the default; a line with variant 7 against default 3 preselects 7.
                    variantId = basketDetail?.VariantId ?? defaultVariant?.Id;

                }
                //else if the booking is pending or in progress
                else
                {
                    // While the booking is pending or in progress, only lines flagged NewLine are
                    // matched, so lines already on the booking do not set the preselected variant.
                    var basketDetail = guest.ProductDetails.FirstOrDefault(detail => detail.NewLine && detail.EProductId == Product.Id);
                    variantId = basketDetail?.VariantId ?? defaultVariant?.Id;
                }

                //find the current quantity for the variant on the line
                decimal quantity;
                // The quantity lookup matches on variantId, the variant that is preselected, so a
                // guest whose line holds another variant than the default keeps its quantity.
                if (BookingStatus is not BookingStatus.Pending and not BookingStatus.InProgress)
                {
                    quantity = guest.ProductDetails
                        .FirstOrDefault(detail => detail.EProductId == Product.Id && detail.VariantId == variantId)?.Quantity ?? 0;
                }
                else
                {
                    //get the quantity for the "new line"
                    quantity = guest.ProductDetails
                        .FirstOrDefault(detail => detail is {NewLine: true, EProductId: var eproductId} && eproductId == Product.Id && detail.VariantId == variantId)?.Quantity ?? 0;
                }

                // When neither a line nor a default gives a variant, the row gets price 0,
                // CoreProductId 0 and maximum 1, and HasNoValidVariants reports it.
                var variant = variantId == null ? null : Product.EProductVariantInfos.FirstOrDefault(v => v.Id == variantId);
                // The decimal quantity is cast to int, which truncates, so 2.9 becomes 2.
                return new GuestProductEditModel
                {
                    GuestReference = guest.Reference,
                    GuestName = $"{guest.FirstName} {guest.LastName}",
                    Quantity = (int)quantity,
                    ProductName = variant?.Name != null ? variant.Name + " " + Product.Name : Product.Name,
                    EProductId = Product.Id,
                    VariantId = variantId,
                    CoreProductId = variant?.CoreProductId ?? 0,

                    UnitPrice = variant?.Price ?? 0.0m,
                    AgeRange = variant?.AgeRange ?? string.Empty,
                    RequiresReservations = variant?.RequiresReservation ?? false,

                    MinimumPurchaseQuantity = variant?.MinPurchaseLimit ?? 0,
                    MaximumPurchaseQuantity = variant?.MaxPurchaseLimit ?? 1,
                };
            }).ToList();

            return base.OnInitializedAsync();
        }

        /// <summary>
        /// Only rows with a quantity above zero are sent; guests with quantities 0, 2 and 1 produce
        /// two requests.
        /// </summary>
        private async Task HandleSubmit()
        {
            guestModels = guestModels.Where(productEditModel => productEditModel.Quantity > 0).ToList();
            
            var productRequests = new AddProductBasketRequests
            {
                BasketRequests = guestModels.Select(productEditModel => new AddProductBasketRequest
                {
                    GuestReference = productEditModel.GuestReference,
                    GuestName = productEditModel.GuestName,
                    Quantity = productEditModel.Quantity,
                    ProductName = productEditModel.ProductName,
                    CoreProductId = productEditModel.CoreProductId,
                    EProductId = productEditModel.EProductId,
                    VariantId = productEditModel.VariantId.Value,

                    UnitPrice = productEditModel.UnitPrice,
                    AgeRange = productEditModel.AgeRange,
                    RequiresReservations = productEditModel.RequiresReservations,
                }).ToList()
            };
            
            Instance.Close(productRequests);
        }

        /// <summary>
        /// Copies the chosen variant's price, limits, name and core id into the row; the row's
        /// quantity is left as it was, even if it falls outside the new limits.
        /// </summary>
        private void VariantChanged(int? variantId, GuestProductEditModel model)
        {
            var variant = Product.EProductVariantInfos.FirstOrDefault(v => v.Id == variantId);

            model.VariantId = variant!.Id;
            model.UnitPrice = variant.Price;
            model.AgeRange = variant.AgeRange;
            model.RequiresReservations = variant.RequiresReservation;
            model.MaximumPurchaseQuantity = variant.MaxPurchaseLimit;
            model.MinimumPurchaseQuantity = variant.MinPurchaseLimit;
            // The variant name is prefixed to the product name, so variant "Adult" with product
            // "Pass" gives "Adult Pass".
            model.ProductName = variant?.Name != null ? variant.Name + " " + Product.Name : Product.Name;
            model.CoreProductId = variant?.CoreProductId ?? 0;
        }
        private bool HasNoValidVariants(GuestProductEditModel model)
        {
            return !model.VariantId.HasValue;
        }
        /// <summary>
        /// The boxed value must be an int for the cast to succeed.
        /// </summary>
        private void UpdateAllInputs(object quantity)
        {
            _applyToAllValue = (int)quantity;
            ConditionallyApplyToAll();
        }

        /// <summary>
        /// A row is changed only if it has a variant and the value lies within its inclusive
        /// minimum and maximum; with value 5 and a row maximum of 4, that row keeps its quantity.
        /// </summary>
        private void ConditionallyApplyToAll()
        {
            foreach (var model in guestModels)
            {
                if(!HasNoValidVariants(model) && _applyToAllValue <= model.MaximumPurchaseQuantity && _applyToAllValue >= model.MinimumPurchaseQuantity)
                {
                    model.Quantity = _applyToAllValue;
                }
            }
        }

        /// <summary>
        /// Unlike the apply-to-all path, this sets the quantity without checking the row's limits.
        /// </summary>
        private void UpdateQuantity(object quantity, GuestProductEditModel model)
        {
            model.Quantity = (int)quantity;
        }
    }
}
