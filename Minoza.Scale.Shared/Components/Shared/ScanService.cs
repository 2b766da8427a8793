/*
 * Sends each scan to the handler registered last, so screens form a stack of claims. TakeOver
 * pushes a handler and returns a token whose Dispose removes it again. TryHandleAsync returns
 * false when no handler is registered or when the top handler declines, and callers then fall back
 * to their own handling.
 */
namespace Minoza.Scale.Shared.Components.Shared;

/// <summary>
/// Een stapel scan-afhandelaars. Een pagina met een scanveld registreert zich
/// en geeft 'm na gebruik weer vrij via een IDisposable; zolang een pagina een
/// handler vasthoudt, ziet de algemene BarcodeScanner de scan niet, tenzij die
/// handler false teruggeeft.
/// </summary>
public class ScanService
{
    private readonly List<Func<string, Task<bool>>> _handlers = new();

    public IDisposable TakeOver(Func<string, Task<bool>> handler)
    {
        lock (_handlers)
        {
            _handlers.Add(handler);
        }

        return new Release(this, handler);
    }

    public async Task<bool> TryHandleAsync(string barcode)
    {
        Func<string, Task<bool>>? active;
        lock (_handlers)
        {
            // Only the top handler is asked; if it returns false, earlier handlers are not tried.
            active = _handlers.Count > 0 ? _handlers[^1] : null;
        }

        // The handler runs outside the lock, since a lock cannot be held across an await.
        return active != null && await active(barcode);
    }

    private sealed class Release : IDisposable
    {
        private readonly ScanService _service;
        private readonly Func<string, Task<bool>> _handler;

        public Release(ScanService service, Func<string, Task<bool>> handler)
        {
            _service = service;
            _handler = handler;
        }

        public void Dispose()
        {
            lock (_service._handlers)
            {
                // Removes the handler by delegate equality, so releasing one below the top leaves
                // the others in their order.
                _service._handlers.Remove(_handler);
            }
        }
    }
}
