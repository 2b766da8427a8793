/*
 * Component-side injection of the mediator for the Butcher components' shared imports.
 */
using MediatR;
using Microsoft.AspNetCore.Components;

namespace Minoza.Scale.Shared.Components.Butcher
{
    public class _Imports
    {
        protected void Execute()
        {

        }

        [Inject]
        private IMediator Mediator { get; set; } = default!;
    }
}
