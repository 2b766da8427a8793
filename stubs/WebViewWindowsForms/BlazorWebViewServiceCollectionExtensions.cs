/*
 * Stands in for the service registration of Microsoft.AspNetCore.Components.WebView.WindowsForms (not served):
 * registers what every BlazorWebView host needs (the served AddBlazorWebView(): NavigationManager, IJSRuntime, the
 * dispatcher and the static files), so the program's provider can back a WebView host.
 */
using Microsoft.Extensions.DependencyInjection;

namespace Microsoft.AspNetCore.Components.WebView.WindowsForms;

public static class BlazorWebViewServiceCollectionExtensions
{
    public static IServiceCollection AddWindowsFormsBlazorWebView(this IServiceCollection services)
    {
        services.AddBlazorWebView();
        return services;
    }
}
