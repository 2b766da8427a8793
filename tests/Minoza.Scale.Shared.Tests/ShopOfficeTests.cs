// The shop scale's links to the office: jobs over RabbitMQ (needs the broker of .ci/rabbitmq.sh), the agent link with
// the remote-session banner, and the update check on a build Velopack did not install.
using System.Net;
using System.Net.Sockets;
using Bunit;
using EasyNetQ;
using MediatR;
using Microsoft.Extensions.DependencyInjection;
using Minoza.Scale.Agent.Client;
using Minoza.Scale.Shared;
using Minoza.Scale.Shared.Components;
using Minoza.Scale.Shared.Components.Shared;
using Minoza.Scale.Shared.Components.Update;
using Minoza.Scale.Shared.Infrastructure;

namespace Minoza.Scale.Shared.Tests;

/// <summary>
/// Shares its xUnit collection with SyncTests, so the two classes never run in parallel; both set
/// process-wide environment variables such as SHOP_DB_PATH, which parallel tests would overwrite
/// for each other.
/// </summary>
[Collection("SHOP_DB_PATH")]
public class ShopOfficeTests
{
    /// <summary>
    /// Stands in for the app's lifetime: the code under test calls Exit, and the tests await Exited
    /// to see that it did.
    /// </summary>
    private sealed class Lifetime : IAppLifetimeService
    {
        /// <summary>
        /// RunContinuationsAsynchronously keeps the awaiting test from resuming inline on whatever
        /// thread calls Exit.
        /// </summary>
        public readonly TaskCompletionSource Exited = new(TaskCreationOptions.RunContinuationsAsynchronously);
        /// <summary>
        /// TrySetResult lets Exit run more than once without throwing.
        /// </summary>
        public void Exit() => Exited.TrySetResult();
    }

    [Fact]
    public async Task A_job_published_for_this_scale_runs_its_action_after_the_window_that_started_it_is_gone()
    {
        // Gives this run its own device id, which the publish below uses as its topic.
        Environment.SetEnvironmentVariable("MINOZA_DEVICE_ID", "test-" + Guid.NewGuid().ToString("N")); // no other app's queue
        var lifetime = new Lifetime();
        var services = new ServiceCollection();
        services.AddLogging();
        services.AddMediatR(typeof(Routes).Assembly);
        services.AddSingleton<IAppLifetimeService>(lifetime);
        services.AddSingleton<ScaleJobSubscriberService>();
        // Registers IBus with the same connection string the subscriber service uses, so the
        // publish reaches the broker it listens on.
        RabbitHutch.AddEasyNetQ(services, ScaleJobSubscriberService.ConnectionString);
        await using var provider = services.BuildServiceProvider();

        // The scope is disposed before the job is published, so the job's action has to run after
        // the window's provider is gone.
        using (var window = provider.CreateScope()) // Routes starts it with its window's provider
            await provider.GetRequiredService<ScaleJobSubscriberService>().StartAsync(window.ServiceProvider);
        // Published with the device id as topic. The test passes only if the RestartApp job ends
        // in a call to Exit.
        await provider.GetRequiredService<IBus>().PubSub.PublishAsync(
            new ScaleJob(ScaleJobType.RestartApp), ScaleJobSubscriberService.DeviceId);

        // WaitAsync throws a TimeoutException after 15 seconds, which fails the test when no Exit
        // comes.
        await lifetime.Exited.Task.WaitAsync(TimeSpan.FromSeconds(15));
    }

    [Fact]
    public async Task Agent_link_sends_status_shows_the_remote_session_banner_and_stops_it()
    {
        // Port 0 lets the OS pick a free port. The port actually bound is read back and passed
        // through the agent's port variable.
        var listener = new TcpListener(IPAddress.Loopback, 0);
        listener.Start();
        Environment.SetEnvironmentVariable(AgentMessage.PortVariable, ((IPEndPoint)listener.LocalEndpoint).Port.ToString());
        // Gives each run its own empty database file in a new temp folder.
        Environment.SetEnvironmentVariable("SHOP_DB_PATH", Path.Combine(Directory.CreateTempSubdirectory().FullName, "data.db"));
        var lifetime = new Lifetime();

        await using var ctx = new BunitContext();
        ctx.Services.AddMediatR(typeof(Routes).Assembly);
        ctx.Services.AddSingleton<IDbConnectionFactory, DbConnectionFactory>();
        ctx.Services.AddSingleton<SettingsChangeService>();
        ctx.Services.AddSingleton<AgentConnection>();
        ctx.Services.AddSingleton<RemoteSessionService>();
        ctx.Services.AddSingleton<IAppLifetimeService>(lifetime);
        var banner = ctx.Render<RemoteSessionBanner>();
        ctx.Services.StartScaleAgent();

        // One 15-second token bounds the accept, every read and the final wait.
        using var timeout = new CancellationTokenSource(TimeSpan.FromSeconds(15));
        using var agent = await listener.AcceptTcpClientAsync(timeout.Token);
        using var reader = new StreamReader(agent.GetStream());
        // AutoFlush sends each line to the socket at once; without it the written messages would
        // sit in the writer's buffer.
        await using var writer = new StreamWriter(agent.GetStream()) { AutoFlush = true };
        // The first line the scale sends has to be a status message, matched on its serialized
        // type field.
        Assert.Contains("\"type\":\"status\"", await reader.ReadLineAsync(timeout.Token));

        // Messages travel as one JSON object per line in both directions.
        await writer.WriteLineAsync(new AgentMessage(AgentMessage.RemoteSessionType, Active: true).ToJson());
        // WaitForAssertion retries until the banner has rendered after the message arrives, or
        // fails when bUnit's wait gives up.
        banner.WaitForAssertion(() => Assert.Contains("Beheer op afstand actief", banner.Markup));

        // Clicking the banner's stop button makes the scale send a stop-remote-session message
        // back on the link.
        banner.Find("button.stop-btn").Click();
        Assert.Equal(AgentMessage.StopRemoteSessionType, AgentMessage.Parse((await reader.ReadLineAsync(timeout.Token))!)!.Type);

        // An exit message from the agent has to end in a call to Exit on the lifetime.
        await writer.WriteLineAsync(new AgentMessage(AgentMessage.ExitType).ToJson());
        await lifetime.Exited.Task.WaitAsync(timeout.Token);
        listener.Stop();
    }

    [Fact]
    public async Task Update_check_on_a_build_velopack_did_not_install()
    {
        // Runs Velopack's start hook first, so the handlers below see the same state as a real
        // start.
        Velopack.VelopackApp.Build().Run(); // as the start does
        // A build Velopack did not install reports this fixed text as its version.
        Assert.Equal("Ontwikkelversie", await new GetCurrentVersionHandler().Handle(new GetCurrentVersion(), default));
        // CheckForUpdateModal catches this and closes: nothing to install.
        await Assert.ThrowsAsync<Velopack.Exceptions.NotInstalledException>(() =>
            new CheckForUpdatesHandler().Handle(new CheckForUpdates(), default));
    }
}
