/*
 * Renders a top-bar button as a TouchButton with an icon and an optional label text. A click plays
 * a key beep and navigates to Href. The CSS class is recomputed on every render and marks the
 * button active when the current route matches Href, or one of the Match prefixes if those are
 * given.
 */
using Minoza.Scale.Shared.Components.Shared;
using Microsoft.AspNetCore.Components.Rendering;

namespace Minoza.Scale.Shared.Components.Layout;

public class TopBarButton : ComponentBase
{
    [Parameter]
    [EditorRequired]
    public string Href { get; set; } = "/";

    [Parameter]
    [EditorRequired]
    public string Icon { get; set; } = string.Empty;

    [Parameter]
    public string? Label { get; set; }
    /// <summary>
    /// Route prefixes waarop de kop als actief wordt gemarkeerd (bv. een
    /// instellingen-pagina die uit verschillende kaarten bereikbaar is).
    /// </summary>
    [Parameter]
    public string[]? Match { get; set; }
    
    [Inject]
    private NavigationManager Navigation { get; set; } = default!;

    [Inject]
    private IMediator Mediator { get; set; } = default!;

    private string CssClass
    {
        get
        {
            // The query string is dropped and a leading slash is added, so the base-relative
            // "settings/scale?tab=2" becomes "/settings/scale".
            var current = "/" + Navigation.ToBaseRelativePath(Navigation.Uri).Split('?')[0];
            var prefixes = Match ?? new[] { Href };
            // The prefix "/" matches only the root exactly, because every route starts with "/".
            // Other prefixes lose their trailing slash and match case-insensitively, so
            // "/Settings/" matches "/settings/scale".
            var active = prefixes.Any(prefix => prefix == "/"
                ? current == "/"
                : current.StartsWith(prefix.TrimEnd('/'), StringComparison.OrdinalIgnoreCase));

            // For example, a button with no label on an active route gets "action-btn icon-only
            // active".
            return "action-btn" + (string.IsNullOrEmpty(Label) ? " icon-only" : "") + (active ? " active" : "");
        }
    }

    private void Navigate()
    {
        BeepService.KeyBeep();
        Navigation.NavigateTo(Href);
    }

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenComponent<TouchButton>(0);
        builder.AddAttribute(1, "Class", CssClass);
        builder.AddAttribute(2, "OnClick", EventCallback.Factory.Create(this, Navigate));
        builder.AddAttribute(3, "ChildContent", (RenderFragment)(content =>
        {
            content.OpenElement(4, "i");
            content.AddAttribute(5, "class", "fa " + Icon);
            content.CloseElement();
            if (!string.IsNullOrEmpty(Label))
            {
                content.OpenElement(6, "span");
                content.AddContent(7, Label);
                content.CloseElement();
            }
        }));
        builder.CloseComponent();
    }
}
