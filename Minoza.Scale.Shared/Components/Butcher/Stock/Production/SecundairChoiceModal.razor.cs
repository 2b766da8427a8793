/*
 * Modal that reports the user's choice of the InToonbank or InStock VoorraadStatus through the
 * TypeSelected callback and closes itself by clearing _isShowing.
 */
using Microsoft.AspNetCore.Components;
using MediatR;
using Slagerij.Core.Data.Models;
using Minoza.Scale.Shared;

namespace Minoza.Scale.Shared.Components.Butcher.Stock.Production
{
#pragma warning disable ASP0006
    public partial class SecundairChoiceModal
    {
        [Parameter]
        public Product Product { get; set; }

        [Parameter]
        public EventCallback<VoorraadStatus> TypeSelected { get; set; }

        private async Task InToonbank()
        {
            _isShowing = false;
            await TypeSelected.InvokeAsync(VoorraadStatus.InToonbank);
        }

        private async Task InStock()
        {
            _isShowing = false;
            await TypeSelected.InvokeAsync(VoorraadStatus.InStock);
        }

        /// <summary>
        /// Closes without invoking TypeSelected, so no status is reported.
        /// </summary>
        private void Cancel()
        {
            BeepService.KeyBeep();
            _isShowing = false;
        }

        /// <summary>
        /// Settable from outside; each handler here sets it to false to close the modal.
        /// </summary>
        public bool _isShowing { get; set; }

        [Inject]
        private IMediator Mediator { get; set; }
    }
}
