/*
 * Component whose whole output is a static List heading, written as raw markup in a single
 * render-tree frame.
 */
using Minoza.Scale.Data;
using MediatR;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;

namespace Minoza.Scale.Shared.Components.FreezerManagement;

public class List: ComponentBase
{ 
    [Inject]
    private IMediator? Mediator { get; set; }

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.AddMarkupContent(0, "<h3>List</h3>");
    }
}
