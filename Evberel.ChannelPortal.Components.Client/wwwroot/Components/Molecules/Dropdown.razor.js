// A click outside an open dropdown closes it. Entries whose element has left the page are dropped.
const entries = new Set();

function onDocumentClick(event) {
    for (const entry of [...entries]) {
        if (!entry.element.isConnected) {
            entries.delete(entry);
            continue;
        }
        if (!entry.element.contains(event.target))
            entry.dotNetRef.invokeMethodAsync('ForceClose').catch(() => entries.delete(entry));
    }
}

export function AttachCloseEvent(element, dotNetRef) {
    if (entries.size === 0) document.addEventListener('click', onDocumentClick);
    entries.add({ element, dotNetRef });
}

// Moves the open panel back inside the window when it would stick out sideways.
export function detectRenderOutsideOfViewPort() {
    const container = document.getElementById('open-dropdown');
    if (!container) return;
    container.style.transform = '';
    const box = container.getBoundingClientRect();
    if (box.left < 0) container.style.transform = `translateX(${-box.left + 8}px)`;
    else if (box.right > window.innerWidth) container.style.transform = `translateX(${window.innerWidth - box.right - 8}px)`;
}

export function RemoveCloseEvent() {
    for (const entry of [...entries])
        if (!entry.element.isConnected) entries.delete(entry);
}

export function removeEventListener() {
    if (entries.size === 0) document.removeEventListener('click', onDocumentClick);
}
