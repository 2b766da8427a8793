/*
 * Declares a class with an injected IMediator property and an empty Execute method.
 */
using MediatR;
using Microsoft.AspNetCore.Components;

namespace Minoza.Scale.Shared.Components;

public class _Imports
{
    [Inject] private IMediator Mediator { get; set; }
    protected void Execute()
    {
    }
}
