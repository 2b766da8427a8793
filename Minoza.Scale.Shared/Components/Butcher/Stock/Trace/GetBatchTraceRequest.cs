/*
 * MediatR request carrying one batch id; its registered handler answers with a BatchTrace.
 */
using MediatR;

namespace Minoza.Scale.Shared.Components.Butcher.Stock.Trace;

public record GetBatchTraceRequest(int BatchId) : IRequest<BatchTrace>;
