/*
 * Shapes footer JSON: three social links, categories of named sub-links, and partners with logos,
 * with each link flagged as external or not.
 */
using System.Collections.Generic;

namespace Evberel.ChannelPortal.Client.Shared.TUICs.Models;
public class FooterSchema
{
    public string InstagramLink { get; set; }
    public string FacebookLink { get; set; }
    public string YoutubeLink { get; set; }
    public List<FooterCategory> Categories { get; set; }
    public List<FooterPartner> Partners { get; set; }
}

/// <summary>
/// A category holds only its sub-links and carries no name of its own.
/// </summary>
public class FooterCategory
{
    public List<FooterSubCategory> SubCategories { get; set; }
}

public class FooterSubCategory
{
    public string Name { get; set; }
    public string Link { get; set; }
    public bool ExternalLink { get; set; }
}

public class FooterPartner
{
    public string Name { get; set; }
    public string Link { get; set; }
    public string Logo { get; set; }
    public bool ExternalLink { get; set; }
}
