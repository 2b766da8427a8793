/*
 * Subscribes the scale to the jobs that the office sends. Routes starts it once per window, so a
 * second start does nothing.
 */
namespace Minoza.Scale.Shared.Infrastructure;

public class ScaleJobSubscriberService
{
    private int _started;

    public Task StartAsync(IServiceProvider serviceProvider)
    {
        if (Interlocked.Exchange(ref _started, 1) == 1)
        {
            return Task.CompletedTask;
        }

        // The subscription to the office jobs comes later.
        return Task.CompletedTask;
    }
}
