using Evberel.ChannelPortal.Components.Client;

namespace Evberel.ChannelPortal.Components.Shared;

/// <summary>
/// Opens a modal: the provider listens to ModalRequested, shows the requested component and
/// completes the source when the modal closes.
/// </summary>
public interface IEvberelModalService
{
    Task<ModalResult?> Open(ModalRequest request);

    event EventHandler<ModalRequestSource>? ModalRequested;
}

/// <summary>
/// What to show in a modal. A null Title shows no header and so no close button.
/// </summary>
public readonly struct ModalRequest
{
    public ModalRequest(Type component, string? title, bool showCloseButton, bool dismissable,
        IDictionary<string, object>? parameters = null, bool fullscreen = false, bool scrollbar = false)
    {
        Component = component;
        Title = title;
        HideClose = !showCloseButton;
        DisableDismiss = !dismissable;
        Parameters = parameters;
        Fullscreen = fullscreen;
        Scrollbar = scrollbar;
    }

    public Type Component { get; }
    public string? Title { get; }
    public bool HideClose { get; }
    public bool DisableDismiss { get; }
    public IDictionary<string, object>? Parameters { get; }
    public bool Fullscreen { get; }
    public bool Scrollbar { get; }
}

/// <summary>
/// How a modal closed: Cancelled with no result, or closed with the result its content gave.
/// </summary>
public record ModalResult(object? Result, bool Cancelled);

public record ModalRequestSource(TaskCompletionSource<ModalResult?> Source, ModalRequest Request);
