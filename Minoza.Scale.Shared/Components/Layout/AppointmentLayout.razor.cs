/*
 * Frame of the appointment pages inside the main layout: a header with the back link and the title
 * that the page set in PageStateService, and a button for a new appointment, above the page body.
 */
using Minoza.Scale.Shared.Components.Shared;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;

namespace Minoza.Scale.Shared.Components.Layout;

[Layout(typeof(MainLayout))]
public class AppointmentLayout : PageLayoutBase
{
    protected override string LayoutClass => "appointment-layout";

    protected override void BuildHeaderButtons(RenderTreeBuilder builder)
    {
        builder.OpenComponent<TouchElement>(0);
        builder.AddAttribute(1, "Class", "action-btn primary");
        builder.AddAttribute(2, "OnClick", EventCallback.Factory.Create(this, () => Navigate("/appointments/add")));
        builder.AddAttribute(3, "ChildContent", (RenderFragment)(content =>
            content.AddMarkupContent(4, "<i class=\"fa fa-plus\"></i> Nieuwe afspraak")));
        builder.CloseComponent();
    }
}
