// Scrolls the tab strip with the given id sideways; each step is 10 pixels.
export function ScrollLeft(id, steps) {
    document.getElementById(id)?.scrollBy({ left: -steps * 10, behavior: 'smooth' });
}

export function ScrollRight(id, steps) {
    document.getElementById(id)?.scrollBy({ left: steps * 10, behavior: 'smooth' });
}
