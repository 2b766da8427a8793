/*
 * Banner for remote sessions that re-renders whenever the session service reports a change and
 * lets the user stop the session.
 */
using System;
using Minoza.Scale.Shared.Infrastructure;
using MediatR;
using Microsoft.AspNetCore.Components;

namespace Minoza.Scale.Shared.Components.Shared;

public partial class RemoteSessionBanner : IDisposable
{
    [Inject]
    private IServiceProvider ServiceProvider { get; set; } = null!;

    private RemoteSessionService? remoteSessions;

    protected override void OnInitialized()
    {
        // GetService yields null when the service is not registered, so the banner then stays
        // inert and Stop does nothing.
        remoteSessions = (RemoteSessionService?)ServiceProvider.GetService(typeof(RemoteSessionService));
        if (remoteSessions != null)
        {
            remoteSessions.Changed += OnChanged;
        }
    }

    private void OnChanged()
    {
        _ = InvokeAsync(StateHasChanged);
    }

    private void Stop()
    {
        BeepService.KeyBeep();
        remoteSessions?.Stop();
    }

    public void Dispose()
    {
        if (remoteSessions != null)
        {
            remoteSessions.Changed -= OnChanged;
        }
    }
}
