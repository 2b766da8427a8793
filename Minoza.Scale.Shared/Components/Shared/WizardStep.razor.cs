/*
 * One step of a Wizard: registers its name and content with the cascading Wizard, which shows the
 * content of the active step. The step renders nothing itself.
 */
using Microsoft.AspNetCore.Components;

namespace Minoza.Scale.Shared.Components.Shared;

public class WizardStep : ComponentBase
{
    [CascadingParameter]
    public Wizard Wizard { get; set; } = default!;

    [Parameter]
    public string Name { get; set; } = string.Empty;

    [Parameter]
    public RenderFragment? ChildContent { get; set; }

    protected override void OnInitialized()
    {
        Wizard.RegisterStep(new Wizard.WizardStepRegistration(Name, null, ChildContent!));
    }
}
