/*
 * Root component of the app, plus the request that supplies device settings. On initialization it
 * loads the stored DeviceSettings through MediatR, starts the weight service and the connection
 * check, and starts the job subscriber on a background task. Dispose stops the weight service and
 * the connection check. The render tree cascades the settings to every page and wraps routing in
 * an error boundary and the modal host. It always shows an alert area after the routed page and a
 * remote-session banner outside the boundary; the boundary reference captured during render is
 * used to recover whenever parameters are set again.
 */
using Blazored.Modal;
using Blazored.Modal.Services;
using Minoza.Scale.Data;
using Minoza.Scale.Shared.Components.DataSync;
using Minoza.Scale.Shared.Components.Layout;
using Minoza.Scale.Shared.Components.Shared;
using Minoza.Scale.Shared.Infrastructure;
using MediatR;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Routing;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;

namespace Minoza.Scale.Shared.Components;

/// <summary>
/// Request for the single stored settings row; the handler creates the row on first use, so the
/// result is never null.
/// </summary>
public record GetDeviceSettings() : IRequest<DeviceSettings>;
public class GetDeviceSettingsHandler : IRequestHandler<GetDeviceSettings, DeviceSettings>
{
    private readonly IDbConnectionFactory _dbConnectionFactory;

    public GetDeviceSettingsHandler(IDbConnectionFactory dbConnectionFactory)
    {
        _dbConnectionFactory = dbConnectionFactory;
    }
    public async Task<DeviceSettings> Handle(GetDeviceSettings request, CancellationToken cancellationToken)
    {
        var con = await _dbConnectionFactory.GetLocalDbAsync();
        // Only the first row is used; any further rows are ignored.
        var settings = await con.Table<DeviceSettings>().FirstOrDefaultAsync();
        if (settings == null)
        {
            settings = new DeviceSettings
            {
                IsDevelopmendMode = false,
                SyncDataByStartup = true,
                LeftOffset = 0,
                TopOffset = 0,
                ScaleDepartment = 1,
                ScaleType = ScaleType.LibScaleService
            };
            // Overrides the ScaleType from the initializer: a 64-bit process gets
            // LibScaleService_64, any other process gets LibScaleService.
            settings.ScaleType = Environment.Is64BitProcess ? ScaleType.LibScaleService_64 : ScaleType.LibScaleService;
            // Persisted so later calls read this same row instead of building defaults again.
            await con.InsertAsync(settings);
        }
        return settings;
    }
}

public class Routes : ComponentBase, IDisposable
{
    [Inject]
    private IModalService? ModalService { get; set; }
    [Inject]
    private IInternetService InternetService { get; set; }= null!;

    [Inject]
    private NavigationManager? NavManager { get; set; }


    [Inject]
    private WeightFactory? WeightFactory { get; set; } = null!;

    [Inject]
    private IMediator Mediator { get; set; } = null!;
    
    private ScaleErrorBoundary? errorBoundary { get; set; }
    /// <summary>
    /// Starts as a default instance, so the cascading value is non-null during the first render,
    /// before OnInitializedAsync has loaded the stored row.
    /// </summary>
    private DeviceSettings DeviceSettings { get; set; } = new DeviceSettings();
    private WeightService? WeightService { get; set; }
    /// <summary>
    /// Not assigned in this class, so it stays false, and false is the value passed to StartWeight.
    /// </summary>
    private bool IsDebug { get; set; }
    private bool isSyncing { get; set; } = false;

    [Inject]
    private ScaleJobSubscriberService ScaleJobSubscriberService { get; set; }
    
    [Inject] 
    private IServiceProvider ServiceProvider { get; set; }

    [Inject]
    private ILogger<Routes> Logger { get; set; } = null!;

    protected override async Task OnInitializedAsync()
    {
        // Awaited before the weight service starts, so the settings are loaded or created first.
        DeviceSettings = await Mediator.Send(new GetDeviceSettings());
        
        WeightService = WeightFactory!.GetWeightService();
        WeightService.StartWeight(IsDebug);
        InternetService.CheckConnection();   
        // "Data synchroniseren bij opstarten": the sync of the sync icon in MainLayout, in the background; the
        // pages refresh on the settings change it triggers, and a failed sync leaves the local data as it was.
        if (DeviceSettings.SyncDataByStartup)
        {
            _ = Task.Run(() => DeviceSettings.DataSource == DataSource.Local
                ? Mediator.Send(new SyncScaleManager())
                : Mediator.Send(new SyncTelsaFen()));
        }
        // Fire-and-forget: initialization does not wait for the subscriber, and any exception it
        // throws is logged, so it cannot fault the component.
        _ = Task.Run(async () =>
        {
            try
            {
                await ScaleJobSubscriberService.StartAsync(ServiceProvider);
            }
            catch (Exception e)
            {
                Logger.LogError(e, "The office job subscriber did not start; no office jobs are received");
            }
        });
    }

    /// <summary>
    /// Stops what OnInitializedAsync started; WeightService can still be null if disposal comes
    /// before initialization assigned it.
    /// </summary>
    public void Dispose()
    {
        WeightService?.StopWeight();
        InternetService.StopCheckConnection();
    }

    protected override void OnParametersSet()
    {
        // Clears a caught error when the component receives parameters again, so the routed
        // content renders again.
        errorBoundary?.Recover();
    }

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        // The pages read the settings row when they initialise (and on a first start it does not
        // exist yet): nothing is shown until it is loaded or created.
        if (WeightService == null) return;
        builder.OpenComponent<CascadingValue<DeviceSettings>>(0);
        builder.AddAttribute(1, "Value", DeviceSettings);
        builder.AddAttribute(2, "ChildContent", (RenderFragment)(content =>
        {
            content.OpenComponent<ScaleErrorBoundary>(3);
            content.AddAttribute(4, "ChildContent", (RenderFragment)(bounded =>
            {
                bounded.OpenComponent<CascadingBlazoredModal>(5);
                bounded.AddAttribute(6, "ChildContent", (RenderFragment)(modal =>
                {
                    modal.OpenComponent<Router>(7);
                    modal.AddAttribute(8, "AppAssembly", typeof(MainLayout).Assembly);
                    modal.AddAttribute(9, "PreferExactMatches", true);
                    // A found page renders inside MainLayout, followed by an AlertMessage
                    // component.
                    modal.AddAttribute(10, "Found", (RenderFragment<RouteData>)(routeData => found =>
                    {
                        found.OpenComponent<RouteView>(11);
                        found.AddAttribute(12, "RouteData", routeData);
                        found.AddAttribute(13, "DefaultLayout", typeof(MainLayout));
                        found.CloseComponent();
                        found.OpenComponent<AlertMessage>(14);
                        found.CloseComponent();
                    }));
                    modal.AddAttribute(15, "NotFound", (RenderFragment)(notFound =>
                    {
                        notFound.OpenComponent<LayoutView>(16);
                        notFound.AddAttribute(17, "Layout", typeof(MainLayout));
                        notFound.AddAttribute(18, "ChildContent", (RenderFragment)(layout =>
                            layout.AddMarkupContent(19, "<p>Sorry, there's nothing at this address.</p>")));
                        notFound.CloseComponent();
                    }));
                    modal.CloseComponent();
                }));
                bounded.CloseComponent();
            }));
            // Captures the boundary instance for OnParametersSet. It has to come after the
            // ChildContent attribute and before CloseComponent.
            content.AddComponentReferenceCapture(20, value => errorBoundary = (ScaleErrorBoundary)value);
            content.CloseComponent();
            // The banner sits outside the error boundary, so it stays visible when routed content
            // has failed.
            content.OpenComponent<RemoteSessionBanner>(21);
            content.CloseComponent();
        }));
        builder.CloseComponent();
    }
}
