/*
 * Static helpers that let code-only components emit SettingsSection and SettingRow components,
 * read-only text rows and touch buttons. Every helper numbers its frames from 0, so callers that
 * emit several in one fragment wrap each call in its own OpenRegion/CloseRegion to keep the
 * sequence numbers from colliding.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;

namespace Minoza.Scale.Shared.Components.ScaleSettings.Controls;

/// <summary>
/// Opent SettingsSection en SettingRow vanuit C#-componenten (de instellingen die geen .razor hebben).
/// </summary>
internal static class SettingsRender
{
    public static void Section(RenderTreeBuilder builder, string title, string? description, string icon, RenderFragment content)
    {
        builder.OpenComponent<SettingsSection>(0);
        builder.AddAttribute(1, nameof(SettingsSection.Title), title);
        builder.AddAttribute(2, nameof(SettingsSection.Description), description);
        builder.AddAttribute(3, nameof(SettingsSection.Icon), icon);
        builder.AddAttribute(4, nameof(SettingsSection.ChildContent), content);
        builder.CloseComponent();
    }

    public static void Row(RenderTreeBuilder builder, string label, string? description, RenderFragment content, bool stacked = false)
    {
        builder.OpenComponent<SettingRow>(0);
        builder.AddAttribute(1, nameof(SettingRow.Label), label);
        builder.AddAttribute(2, nameof(SettingRow.Description), description);
        builder.AddAttribute(3, nameof(SettingRow.Stacked), stacked);
        builder.AddAttribute(4, nameof(SettingRow.ChildContent), content);
        builder.CloseComponent();
    }

    public static void Text(RenderTreeBuilder builder, string label, string? value)
    {
        // A null or empty value shows as "-", so missing data still fills the row.
        Row(builder, label, null, b =>
        {
            b.OpenElement(0, "span");
            b.AddAttribute(1, "class", "setting-value");
            b.AddContent(2, string.IsNullOrEmpty(value) ? "-" : value);
            b.CloseElement();
        });
    }

    public static void Button(RenderTreeBuilder builder, ComponentBase receiver, string text, string icon, Func<Task> onClick, bool disabled = false)
    {
        builder.OpenComponent<Shared.TouchButton>(0);
        builder.AddAttribute(1, "Class", "touch-btn");
        builder.AddAttribute(2, "Disabled", disabled);
        // Binding the callback to receiver makes Blazor re-render that component after onClick
        // completes, so state changed in the handler appears without a manual StateHasChanged.
        builder.AddAttribute(3, "OnClick", EventCallback.Factory.Create(receiver, onClick));
        // Icon becomes the class of an i element and text follows in a span, both written as one
        // markup string.
        builder.AddAttribute(4, "ChildContent", (RenderFragment)(b => b.AddMarkupContent(5, $"<i class=\"{icon}\"></i><span>{text}</span>")));
        builder.CloseComponent();
    }
}
