/*
 * Declares SyncTelsaFen, a MediatR request carrying no data and returning no value.
 */
namespace Minoza.Scale.Shared.Components.DataSync;

using MediatR;

public record SyncTelsaFen : IRequest;
