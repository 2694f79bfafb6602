/*
 * Groups e-products under one category, with the category's id, name, optional display order and
 * its EProductResponse entries.
 */
using System.Collections.Generic;
using Evberel.ChannelPortal.ViewModel.Shared.Models.EProduct;

namespace Evberel.ChannelPortal.ViewModel.Shared.Models.Product
{
    public class ECategoryProductResponse
    {
        public int Id { get; set; }

        public string Name { get; set; }

        public int? DisplayOrder { get; set; }

        public List<EProductResponse> EProductResponses { get; set; }
    }
}
