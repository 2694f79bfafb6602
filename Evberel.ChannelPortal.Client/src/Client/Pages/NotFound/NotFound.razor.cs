/*
 * Code-behind for the not-found page, which only supplies an injected localizer for its text.
 */
using Microsoft.AspNetCore.Components;
using Evberel.ChannelPortal.Client.Shared.Components.Molecules;
using Microsoft.Extensions.Localization;

namespace Evberel.ChannelPortal.Client.Pages.NotFound;

public partial class NotFound
{
    [Inject]
    private IStringLocalizer<NotFound> _localizer { get; set; } = default!;
}
