using MediatR;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.Extensions.Logging;
using System.Web;

namespace Minoza.Scale.Shared.Components.Shared;

/// <summary>
/// Fanggrens in de operatorflow. Een afgehandelde storing toont een rustig
/// modal met een incidentcode en één reset naar het startscherm — de operator
/// wordt nooit in een kapotte schermtoestand achtergelaten. De ontwikkelaar
/// krijgt het technische detail in de log én (uitklapbaar) op het scherm.
/// </summary>
public class ScaleErrorBoundary : ErrorBoundary
{
    private bool _showDetails;

    [Inject] private ILogger<ScaleErrorBoundary> Logger { get; set; } = null!;
    [Inject] private NavigationManager Navigation { get; set; } = null!;
    [Inject] private IMediator Mediator { get; set; } = null!;
    /// <summary>Korte code om aan de systeembeheerder door te geven. Dezelfde
    /// code staat ook in de log, zodat de fout snel terug te vinden is.</summary>
    public string? IncidentCode { get; private set; }

    /// <summary>De ontvangen fout — beschikbaar voor een eigen of testopvanger.</summary>
    public Exception? Exception => CurrentException;

    /// <inheritdoc />
    protected override Task OnErrorAsync(Exception exception)
    {
        IncidentCode = $"{DateTime.Now:ddHHmm}-{Random.Shared.Next(0x10000):X4}";
        _showDetails = false;
        Logger.LogError(exception, "Unhandled error in the scale UI, incident code {IncidentCode}", IncidentCode);
        return Task.CompletedTask;
    }

    /// <summary>
    /// Eén stap terug naar veilige toestand: het wachtscherm, met een verse
    /// grens voor de fout (Recover).
    /// </summary>
    public void ResetToStart()
    {
        BeepService.KeyBeep();
        Navigation.NavigateTo("/", forceLoad: false);
        Recover();
    }

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        if (CurrentException == null)
        {
            builder.AddContent(0, ChildContent);
            return;
        }

        if (ErrorContent != null)
        {
            builder.AddContent(1, ErrorContent(CurrentException));
            return;
        }

        builder.OpenElement(2, "div");
        builder.AddAttribute(3, "class", "error-screen");

        builder.OpenElement(4, "div");
        builder.AddAttribute(5, "class", "error-card");

        builder.OpenElement(6, "div");
        builder.AddAttribute(7, "class", "modal-head");
        builder.AddMarkupContent(8, "<div class=\"modal-icon danger\"><i class=\"fa fa-triangle-exclamation\"></i></div>");
        builder.OpenElement(9, "div");
        builder.AddMarkupContent(10, "<div class=\"modal-title\">Er ging iets mis</div>");
        builder.OpenElement(11, "div");
        builder.AddAttribute(12, "class", "modal-subtitle");
        builder.AddContent(13, "Incidentcode ");
        builder.OpenElement(14, "strong");
        builder.AddContent(15, IncidentCode);
        builder.CloseElement();
        builder.CloseElement();
        builder.CloseElement();
        builder.CloseElement();

        builder.AddMarkupContent(16, "<p class=\"modal-text\">Ga terug naar het startscherm en probeer het opnieuw. Blijft dit gebeuren, geef dan de incidentcode door aan de systeembeheerder.</p>");

        if (_showDetails)
        {
            builder.OpenElement(17, "div");
            builder.AddAttribute(18, "class", "error-details");
            builder.OpenElement(19, "strong");
            builder.AddContent(20, CurrentException.GetType().Name);
            builder.CloseElement();
            builder.AddContent(21, ": ");
            builder.AddContent(22, CurrentException.Message);
            builder.OpenElement(23, "pre");
            builder.AddContent(24, CurrentException.StackTrace);
            builder.CloseElement();
            builder.CloseElement();
        }

        builder.OpenElement(25, "div");
        builder.AddAttribute(26, "class", "modal-actions");

        builder.OpenElement(27, "button");
        builder.AddAttribute(28, "class", "touch-btn");
        builder.AddAttribute(29, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => { _showDetails = !_showDetails; }));
        builder.OpenElement(30, "i");
        builder.AddAttribute(31, "class", "fa " + (_showDetails ? "fa-chevron-up" : "fa-code"));
        builder.CloseElement();
        builder.OpenElement(32, "span");
        builder.AddContent(33, _showDetails ? "Verberg details" : "Details");
        builder.CloseElement();
        builder.CloseElement();

        builder.OpenElement(34, "button");
        builder.AddAttribute(35, "class", "touch-btn gold");
        builder.AddAttribute(36, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, ResetToStart));
        builder.AddMarkupContent(37, "<i class=\"fa fa-house\"></i>");
        builder.AddMarkupContent(38, "<span>Terug naar start</span>");
        builder.CloseElement();

        builder.CloseElement();
        builder.CloseElement();
        builder.CloseElement();
    }
}
