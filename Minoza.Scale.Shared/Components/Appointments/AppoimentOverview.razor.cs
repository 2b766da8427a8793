/*
 * Shows appointments four days per page. startDate marks the first shown day, and LoadAppointments
 * asks the mediator for that window. The page and today actions beep, move startDate, then reload.
 * The page title is set once during initialization.
 */
using Minoza.Scale.Data;
using Minoza.Scale.Shared.Components.Layout;
using Minoza.Scale.Shared.Infrastructure.Butcher;
using MediatR;
using Microsoft.AspNetCore.Components;

namespace Minoza.Scale.Shared.Components.Appointments
{
    [Layout(typeof(AppointmentLayout))]
    [Route("/appointments")]
    public partial class AppoimentOverview : ComponentBase
    {
        private const int DaysPerPage = 4;

        private DateTime startDate = DateTime.Today;
        private Appointment[] appointments = [];

        private bool isLoading = false;

        protected override async Task OnInitializedAsync()
        {
            PageStateService.SetProperty("Afspraken", null);
            await LoadAppointments();
        }

        private async Task LoadAppointments()
        {
            isLoading = true;

            // The window ends one tick before the midnight after its last day. For example, a
            // Monday 00:00 start ends Thursday 23:59:59.9999999, so the next page's first day is
            // never fetched twice.
            appointments = await Mediator.Send(new GetAppoiments(startDate, startDate.AddDays(DaysPerPage).AddTicks(-1)));
            isLoading = false;
        }

        private async Task ChangePage(int direction)
        {
            BeepService.KeyBeep();
            // A direction of -1 moves back four days and +1 moves forward four days, so pages stay
            // aligned to the current startDate.
            startDate = startDate.AddDays(direction * DaysPerPage);
            await LoadAppointments();
        }

        private async Task GoToToday()
        {
            BeepService.KeyBeep();
            startDate = DateTime.Today;
            await LoadAppointments();
        }


        [Inject]
        PageStateService PageStateService { get; set; }

        [Inject]
        NavigationManager uriHelper { get; set; }

        [Inject]
        IMediator Mediator { get; set; }


        void Naviagte(string url)
        {
            BeepService.KeyBeep();
            uriHelper.NavigateTo(url);
        }
    }
}
