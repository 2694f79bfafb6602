using Evberel.ChannelPortal.Client.State.Pattern;
using Evberel.ChannelPortal.ViewModel.Shared.Models.EProduct;

namespace Evberel.ChannelPortal.Client.State.Product;

/// <summary>
/// Product State
/// </summary>
public record ProductState
	: IStore
{
	/// <summary>
	/// Null means no product is selected; change the selection with a with copy.
	/// </summary>
	public EProductResponse? SelectedProduct { get; init; }

	/// <summary>
	/// Starts at Begin when the initializer leaves it unset.
	/// </summary>
	public StoreState StoreState { get; init; } = StoreState.Begin;
}
