/*
 * Common frame of the page layouts inside the main layout (AppointmentLayout, StockLayout): a header
 * with the back link and the title that the page set in PageStateService, then the layout's own
 * header buttons, and the page body below it, followed by what the layout adds after the body.
 */
using Minoza.Scale.Shared.Components.Shared;
using Minoza.Scale.Shared.Infrastructure.Butcher;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;

namespace Minoza.Scale.Shared.Components.Layout;

/// <summary>
/// Subscribes to PageStateService.OnChange when initialized and unsubscribes in Dispose, so the
/// header re-renders whenever a page changes its title or back link. Subclasses supply the header
/// buttons and can add markup after the body through two hook methods. Navigate is the shared way
/// to move to another page with a key beep.
/// </summary>
public abstract class PageLayoutBase : LayoutComponentBase, IDisposable
{
    [Inject]
    private PageStateService PageStateService { get; set; } = default!;

    [Inject]
    private NavigationManager Navigation { get; set; } = default!;

    protected abstract string LayoutClass { get; }

    protected override void OnInitialized()
    {
        // The handler reads the title and back link at render time, so a change made by the page
        // after this layout rendered still shows up.
        PageStateService.OnChange += OnPageStateChanged;
    }

    private void OnPageStateChanged()
    {
        // InvokeAsync runs StateHasChanged on the renderer's dispatcher whatever thread raises the
        // event. The returned task is discarded, so the event raiser does not wait for the render.
        _ = InvokeAsync(StateHasChanged);
    }

    protected void Navigate(string url)
    {
        BeepService.KeyBeep();
        Navigation.NavigateTo(url);
    }

    public void Dispose()
    {
        // Without this, the service's event would keep a reference to the disposed layout and keep
        // asking it to render.
        PageStateService.OnChange -= OnPageStateChanged;
    }

    protected abstract void BuildHeaderButtons(RenderTreeBuilder builder);

    protected virtual void BuildAfterBody(RenderTreeBuilder builder)
    {
    }

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenElement(0, "div");
        builder.AddAttribute(1, "class", "page-layout " + LayoutClass);

        builder.OpenElement(2, "div");
        builder.AddAttribute(3, "class", "page-header");
        // The back button renders only when BackUrl is set. The value is copied into backUrl, so
        // the click navigates to the URL that was current at render time.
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
        // The region gives the subclass its own sequence-number space, which is why the
        // subclasses' builders can start again at 0 without clashing with the numbers here.
        builder.OpenRegion(12);
        BuildHeaderButtons(builder);
        builder.CloseRegion();
        builder.CloseElement();

        builder.OpenElement(13, "div");
        builder.AddAttribute(14, "class", "page-body");
        builder.AddContent(15, Body);
        builder.CloseElement();

        // This hook has a separate region after the body, so a subclass with nothing to add (the
        // default empty method) leaves no markup there.
        builder.OpenRegion(16);
        BuildAfterBody(builder);
        builder.CloseRegion();

        builder.CloseElement();
    }
}
