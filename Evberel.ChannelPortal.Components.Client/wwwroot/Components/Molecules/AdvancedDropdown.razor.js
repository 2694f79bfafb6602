// A click outside a dropdown's element asks that dropdown to close.
const handlers = new Map();

export function AddDropdownClickHandler(element, componentId, dotNetRef) {
    const handler = event => {
        if (element && element.contains(event.target)) return;
        dotNetRef.invokeMethodAsync('Close', componentId).catch(() => RemoveDropdownClickHandler(componentId));
    };
    document.addEventListener('click', handler);
    handlers.set(componentId, handler);
}

export function RemoveDropdownClickHandler(componentId) {
    const handler = handlers.get(componentId);
    if (!handler) return;
    document.removeEventListener('click', handler);
    handlers.delete(componentId);
}
