/*
 * Renders text in an HTML element whose tag and text- CSS class both come from the Typography
 * parameter, adding the caller's classes, an optional no-margin class and the child content.
 */
using Evberel.ChannelPortal.Components.Client.Components.Helpers;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using System.Collections.Generic;
using System.Linq;

namespace Evberel.ChannelPortal.Components.Client;

public class Text : ComponentBase
{
	[Parameter]
	public RenderFragment ChildContent { get; set; }

	[Parameter]
	public string Class { get; set; }

	[Parameter]
	public Typography Typography { get; set; } = Typography.Body;

	[Parameter]
	public bool DisableMargin { get; set; }

	private string _elementTag
	{
		get
		{
			// Display and header levels map to h1 through h6 in order and Body maps to p; every
			// Label value and any unlisted value fall back to span.
			return Typography switch
			{
				Typography.Display1 => "h1",
				Typography.Display2 => "h2",
				Typography.Header1 => "h3",
				Typography.Header2 => "h4",
				Typography.Subheading1 => "h5",
				Typography.Subheading2 => "h6",
				Typography.Body => "p",
				Typography.Label1 => "span",
				Typography.Label2 => "span",
				Typography.Label3 => "span",
				_ => "span"
			};
		}
	}

	private string _typographyClass => "text-" + EnumExtensions.ToCssString( Typography );

	private string _marginClass => DisableMargin ? "text--no-margin" : "";

	private List< string > _classes => new List< string >()
	{
		"text",
		_typographyClass,
		Class,
		_marginClass,
	};

	protected override void BuildRenderTree( RenderTreeBuilder builder )
	{
		builder.OpenElement( 1, _elementTag );
		// Blank entries are dropped, so with no Class and margins enabled only "text" and the
		// typography class remain, joined by one space.
		builder.AddAttribute( 2, "class",
			string.Join( ' ', _classes.Where( s => !string.IsNullOrWhiteSpace( s ) ) ) );
		builder.AddContent( 3, ChildContent );
		builder.CloseElement();

		base.BuildRenderTree( builder );
	}
}
