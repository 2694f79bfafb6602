/*
 * Extends Blazor's InputBase with parameters shared by derived inputs: a name, a required flag, an
 * optional validation expression, and an optional icon with its position.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Forms;
using System;
using System.Linq.Expressions;

namespace Evberel.ChannelPortal.Components.Client;

public abstract class BaseInput< TValue > : InputBase< TValue >
{
	[Parameter]
	public string Name { get; set; }

	[Parameter]
	public bool Required { get; set; }

	[Parameter]
	public Expression< Func< TValue? > >? ValidateFor { get; set; }

	[Parameter]
	public string? Icon { get; set; }

	[Parameter]
	public IconPosition IconPosition { get; set; }
}
