/*
 * Renders a settings-section card: a section-header with an optional icon and a title block, then
 * a section-body that holds ChildContent. The Icon string is used as the class list of an i
 * element, which is why callers pass values like "fa fa-print". The header leaves out the icon and
 * the description when either is null or empty.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;

namespace Minoza.Scale.Shared.Components.ScaleSettings.Controls;

/// <summary>
/// Kaart met een icoon, titel en omschrijving boven een groep instellingen.
/// </summary>
public class SettingsSection : ComponentBase
{
    [Parameter]
    public string Title { get; set; } = string.Empty;

    [Parameter]
    public string? Description { get; set; }

    [Parameter]
    public string? Icon { get; set; }

    [Parameter]
    public RenderFragment? ChildContent { get; set; }

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenElement(0, "div");
        builder.AddAttribute(1, "class", "settings-section");

        builder.OpenElement(2, "div");
        builder.AddAttribute(3, "class", "section-header");
        if (!string.IsNullOrEmpty(Icon))
        {
            builder.OpenElement(4, "i");
            builder.AddAttribute(5, "class", Icon);
            builder.CloseElement();
        }
        // This unclassed div groups the title and the optional description into one block next to
        // the icon.
        builder.OpenElement(6, "div");
        builder.OpenElement(7, "div");
        builder.AddAttribute(8, "class", "section-title");
        builder.AddContent(9, Title);
        builder.CloseElement();
        if (!string.IsNullOrEmpty(Description))
        {
            builder.OpenElement(10, "div");
            builder.AddAttribute(11, "class", "section-description");
            builder.AddContent(12, Description);
            builder.CloseElement();
        }
        // The first close ends the title block, and the second ends section-header.
        builder.CloseElement();
        builder.CloseElement();

        builder.OpenElement(13, "div");
        builder.AddAttribute(14, "class", "section-body");
        builder.AddContent(15, ChildContent);
        builder.CloseElement();

        builder.CloseElement();
    }
}
