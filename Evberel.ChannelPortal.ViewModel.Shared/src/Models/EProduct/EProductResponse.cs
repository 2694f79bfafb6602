/*
 * Carries one e-product for display: its identity, type, texts, price and price text, image,
 * promotion and after-pay fields, and slug, plus its variants, questions, categories and the
 * attributes that can filter its events.
 */
using System.Collections.Generic;
using Evberel.ChannelPortal.ViewModel.Shared.Models.Enums;
using Evberel.ChannelPortal.ViewModel.Shared.Models.Product;

namespace Evberel.ChannelPortal.ViewModel.Shared.Models.EProduct
{
    public class EProductResponse
    {
        public int Id { get; set; }
        public EProductType Type { get; set; }
        public string Name { get; set; }
        public string Overview { get; set; }
        public string AgentInfo { get; set; }
        public string HeadLine { get; set; }
        public decimal DisplayPrice { get; set; }
        public string DisplayPriceText { get; set; }
        public string ImageUrl { get; set; }
        public string PromoText { get; set; }
        public bool AfterPayAvailable { get; set; }
        public string AfterPayBreakdown { get; set; }
        public string Slug { get; set; }
        /// <summary>
        /// Nullable here, unlike the int display orders on variants and add-ons, so an e-product
        /// can have no set order.
        /// </summary>
        public int? DisplayOrder { get; set; }
        public List<EProductVariantResponse> EProductVariantInfos { get; set; }
        public List<EProductQuestion> EProductQuestions { get; set; }
        public List<EProductCategoryResponse> ECategoryProductInfos { get; set; }
        /// <summary>
        /// Reuses the product AttributeResponse shape, each attribute with its own value options.
        /// </summary>
        public List<AttributeResponse> AvailableEventFilterAttributes { get; set; }
    }
}
