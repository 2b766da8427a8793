/*
 * Subscribes the scale to the jobs that the office sends. Routes starts it once per window, so a
 * second start does nothing. The jobs come over RabbitMQ (EasyNetQ, connection string setting
 * MINOZA_RABBITMQ, default host=localhost): a job published with this scale's device id as topic,
 * or with topic "all" for every scale, runs through the app's own requests and services, in a scope
 * of its own from the root provider (so after any number of window reloads); EasyNetQ logs a job that fails.
 */
using EasyNetQ;
using Minoza.Scale.Data;
using Minoza.Scale.Shared.Components;
using Minoza.Scale.Shared.Components.DataSync;
using Minoza.Scale.Shared.Components.Update;
using Microsoft.Extensions.DependencyInjection;

namespace Minoza.Scale.Shared.Infrastructure;

/// <summary>The operations the office asks of a scale (the office side names them in IScaleDeviceClient).</summary>
public enum ScaleJobType
{
    Sync,
    Update,
    RestartApp,
    StartRemoteSession
}

/// <summary>One job from the office; <see cref="RelayUrl"/> goes with StartRemoteSession.</summary>
public record ScaleJob(ScaleJobType Type, string? RelayUrl = null);

public class ScaleJobSubscriberService
{
    public const string ConnectionVariable = "MINOZA_RABBITMQ";
    public const string AllScalesTopic = "all";

    private readonly IServiceScopeFactory _scopeFactory;
    private int _started;

    public ScaleJobSubscriberService(IServiceScopeFactory scopeFactory)
    {
        _scopeFactory = scopeFactory;
    }

    /// <summary>
    /// The scale's id towards the office, its job topic and TelsaFen pairing id (the machine name); setting
    /// MINOZA_DEVICE_ID gives another, e.g. for a second scale program on the same machine.
    /// </summary>
    public static string DeviceId =>
        Environment.GetEnvironmentVariable("MINOZA_DEVICE_ID") is { Length: > 0 } id ? id : Environment.MachineName;

    /// <summary>The RabbitMQ connection string the composition root gives EasyNetQ (<c>AddEasyNetQ</c>).</summary>
    public static string ConnectionString =>
        Environment.GetEnvironmentVariable(ConnectionVariable) is { Length: > 0 } connection ? connection : "host=localhost";

    public async Task StartAsync(IServiceProvider serviceProvider)
    {
        if (Interlocked.Exchange(ref _started, 1) == 1)
        {
            return;
        }

        var bus = serviceProvider.GetRequiredService<IBus>();
        await bus.PubSub.SubscribeAsync<ScaleJob>("scale-" + DeviceId,
            (job, _) => RunAsync(job),
            configuration => configuration.WithTopic(DeviceId).WithTopic(AllScalesTopic));
    }

    private async Task RunAsync(ScaleJob job)
    {
        using var scope = _scopeFactory.CreateScope();
        var services = scope.ServiceProvider;
        var mediator = services.GetRequiredService<IMediator>();
        switch (job.Type)
        {
            case ScaleJobType.Sync:
                // The same choice as the sync icon in MainLayout.
                var settings = await mediator.Send(new GetDeviceSettings());
                if (settings.DataSource == DataSource.Local)
                {
                    await mediator.Send(new SyncScaleManager());
                }
                else
                {
                    await mediator.Send(new SyncTelsaFen());
                }
                break;
            case ScaleJobType.Update:
                var update = await mediator.Send(new CheckForUpdates());
                if (update != null)
                {
                    await mediator.Send(new InstallUpdate(update));
                }
                break;
            case ScaleJobType.RestartApp:
                services.GetRequiredService<IAppLifetimeService>().Exit();
                break;
            case ScaleJobType.StartRemoteSession:
                services.GetRequiredService<RemoteSessionService>().Start(job.RelayUrl ?? string.Empty);
                break;
        }
    }
}
