/*
 * Frame of the appointment pages inside the main layout: a header with the back link and the title
 * that the page set in PageStateService, and a button for a new appointment, above the page body.
 */
using Minoza.Scale.Shared.Components.Shared;
using Minoza.Scale.Shared.Infrastructure.Butcher;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;

namespace Minoza.Scale.Shared.Components.Layout;

[Layout(typeof(MainLayout))]
public class AppointmentLayout : LayoutComponentBase, IDisposable
{
    [Inject]
    private PageStateService PageStateService { get; set; } = default!;

    [Inject]
    private NavigationManager Navigation { get; set; } = default!;

    protected override void OnInitialized()
    {
        PageStateService.OnChange += OnPageStateChanged;
    }

    private void OnPageStateChanged()
    {
        _ = InvokeAsync(StateHasChanged);
    }

    private void Navigate(string url)
    {
        BeepService.KeyBeep();
        Navigation.NavigateTo(url);
    }

    public void Dispose()
    {
        PageStateService.OnChange -= OnPageStateChanged;
    }

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenElement(0, "div");
        builder.AddAttribute(1, "class", "page-layout appointment-layout");

        builder.OpenElement(2, "div");
        builder.AddAttribute(3, "class", "page-header");
        if (PageStateService.BackUrl is { } backUrl)
        {
            builder.OpenComponent<TouchElement>(4);
            builder.AddAttribute(5, "Class", "back-btn");
            builder.AddAttribute(6, "OnClick", EventCallback.Factory.Create(this, () => Navigate(backUrl)));
            builder.AddAttribute(7, "ChildContent", (RenderFragment)(content =>
                content.AddMarkupContent(8, "<i class=\"fa fa-arrow-left\"></i>")));
            builder.CloseComponent();
        }
        builder.OpenElement(9, "div");
        builder.AddAttribute(10, "class", "page-title");
        builder.AddContent(11, PageStateService.Title);
        builder.CloseElement();
        builder.OpenComponent<TouchElement>(12);
        builder.AddAttribute(13, "Class", "action-btn primary");
        builder.AddAttribute(14, "OnClick", EventCallback.Factory.Create(this, () => Navigate("/appointments/add")));
        builder.AddAttribute(15, "ChildContent", (RenderFragment)(content =>
            content.AddMarkupContent(16, "<i class=\"fa fa-plus\"></i> Nieuwe afspraak")));
        builder.CloseComponent();
        builder.CloseElement();

        builder.OpenElement(17, "div");
        builder.AddAttribute(18, "class", "page-body");
        builder.AddContent(19, Body);
        builder.CloseElement();

        builder.CloseElement();
    }
}
