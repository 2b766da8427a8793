using Minoza.Scale.Agent.Client;

namespace Minoza.Scale.Shared.Components.Layout;

/// <summary>
/// Vraagt de huidige status van de applicatie op.
/// </summary>
public record GetAppStatus : IRequest<AppStatus>;
