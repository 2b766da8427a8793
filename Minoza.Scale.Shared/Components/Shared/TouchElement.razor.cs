/*
 * Renders a div that fires its OnClick callback on touchstart when DeviceSettings.IsDrarevex()
 * returns true, and on click otherwise; it serves tappable panels rather than buttons. Unlike
 * TouchButton it has no disabled state, so it always reacts. DeviceSettings comes from a cascading
 * value and falls back to a new instance.
 */
using MediatR;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Minoza.Scale.Data;
using System;

namespace Minoza.Scale.Shared.Components.Shared;

    public class TouchElement : ComponentBase
    {
        [Parameter] public string Class { get; set; }
        [CascadingParameter] public DeviceSettings DeviceSettings { get; set; } = new DeviceSettings();
        
        [Parameter] public EventCallback<Action> Action { get; set; }
        [Parameter] public EventCallback OnClick { get; set; }

        protected virtual Task InvokeOnClickAsync() => OnClick.InvokeAsync();

        [Parameter] public RenderFragment ChildContent { get; set; }
        
        
        private void InvokeAction()
        {
            Action.InvokeAsync();
        }
        [Inject] IMediator Mediator { get; set; }

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            // Separate sequence numbers per branch keep the two div forms distinct when Blazor
            // compares renders.
            if (DeviceSettings.IsDrarevex())
            {
                builder.OpenElement(0, "div");
                builder.AddAttribute(1, "class", Class);
                // Reacts on first contact with the screen, before the finger lifts.
                builder.AddAttribute(2, "ontouchstart", EventCallback.Factory.Create<TouchEventArgs>(this, OnClick));
                builder.AddContent(3, ChildContent);
                builder.CloseElement();
                return;
            }

            builder.OpenElement(4, "div");
            builder.AddAttribute(5, "class", Class);
            builder.AddAttribute(6, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, OnClick));
            builder.AddContent(7, ChildContent);
            builder.CloseElement();
        }
    }
