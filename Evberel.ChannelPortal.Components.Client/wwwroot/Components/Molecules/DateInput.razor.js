// After a value failed to parse, keeps the year of the input with the given id to four digits.
const listeners = new Map();

export function MaxYearLengthCheck(value, id, dotNetRef) {
    const input = document.getElementById(id);
    if (!input || listeners.has(id)) return;
    const handler = () => {
        const match = /^(\d{5,})(-.*)?$/.exec(input.value);
        if (match) input.value = match[1].slice(0, 4) + (match[2] ?? '');
    };
    input.addEventListener('input', handler);
    listeners.set(id, { input, handler });
}

export function JSRemoveYearMaxListener(id) {
    const entry = listeners.get(id);
    if (!entry) return;
    entry.input.removeEventListener('input', entry.handler);
    listeners.delete(id);
}
