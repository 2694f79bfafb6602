/*
 * Shapes the JSON for an FAQ list as title and content pairs.
 */
using System.Collections.Generic;

namespace Evberel.ChannelPortal.Client.Shared.TUICs.Models;
public class FAQSchema
{
    public List<FAQItem> FAQItems { get; set; }
}

public class FAQItem
{
    public string Title { get; set; }
    public string Content { get; set; }
}
