/*
 * Declares a payload-free MediatR request whose handler returns no value.
 */
using MediatR;

namespace Minoza.Scale.Shared.Components.DataSync;

public record SyncScaleManager() : IRequest;
