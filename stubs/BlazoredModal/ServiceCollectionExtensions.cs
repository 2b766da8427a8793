// Stands in for Blazored.Modal's registration (package not served): one IModalService per scope (per page/circuit),
// injected by the screens and by CascadingBlazoredModal, which renders its modals.
using Blazored.Modal.Services;
using Microsoft.Extensions.DependencyInjection;

namespace Blazored.Modal;

public static class ServiceCollectionExtensions
{
    public static IServiceCollection AddBlazoredModal(this IServiceCollection services)
    {
        return services.AddScoped<IModalService, ModalService>();
    }
}
