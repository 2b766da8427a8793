/*
 * Shows the toasts of the AlertService at the bottom of the screen, one line per toast with an
 * icon for its level. Tapping a toast hides it before its time is up.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;

namespace Minoza.Scale.Shared.Components.Shared;

public class AlertMessage : ComponentBase, IDisposable
{
    [Inject]
    private AlertService AlertService { get; set; } = default!;

    protected override void OnInitialized()
    {
        AlertService.OnChange += OnChanged;
    }

    private void OnChanged()
    {
        _ = InvokeAsync(StateHasChanged);
    }

    private static string Icon(ToastLevel level) => level switch
    {
        ToastLevel.Success => "fa fa-check-circle",
        ToastLevel.Warning => "fa fa-exclamation-triangle",
        ToastLevel.Error => "fa fa-times-circle",
        _ => "fa fa-info-circle"
    };

    public void Dispose()
    {
        AlertService.OnChange -= OnChanged;
    }

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        var toasts = AlertService.Toasts;
        if (toasts.Count == 0)
        {
            return;
        }

        builder.OpenElement(0, "div");
        builder.AddAttribute(1, "class", "toast-container");
        foreach (var toast in toasts)
        {
            builder.OpenElement(2, "div");
            builder.SetKey(toast.Id);
            builder.AddAttribute(3, "class", "toast " + toast.Level.ToString().ToLowerInvariant());
            builder.AddAttribute(4, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => AlertService.RemoveToast(toast.Id)));
            builder.OpenElement(5, "i");
            builder.AddAttribute(6, "class", Icon(toast.Level));
            builder.CloseElement();
            builder.OpenElement(7, "span");
            builder.AddContent(8, toast.Message);
            builder.CloseElement();
            builder.CloseElement();
        }
        builder.CloseElement();
    }
}
