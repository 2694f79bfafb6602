/*
 * An attribute's id and name with its value options; EProductResponse lists these as event
 * filters.
 */
using System.Collections.Generic;

namespace Evberel.ChannelPortal.ViewModel.Shared.Models.Product
{
    public class AttributeResponse
    {
        public int Id { get; set; }

        public string Name { get; set; }

        public List<AttributeValueOptionResponse> ValueOptions { get; set; }
    }
}
