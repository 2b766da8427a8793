/*
 * Renders a button whose OnClick callback fires on touchstart when DeviceSettings.IsDrarevex()
 * returns true, and on click otherwise. DeviceSettings comes from a cascading value, with a fresh
 * instance when none is supplied. The Disabled parameter is written to the disabled attribute, so
 * passing true disables the button. ChildContent is rendered inside it.
 */
using MediatR;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Minoza.Scale.Data;
using System;

namespace Minoza.Scale.Shared.Components.Shared;

    public class TouchButton : ComponentBase
    {
        [Parameter] public string Class { get; set; }
        [CascadingParameter] public DeviceSettings DeviceSettings { get; set; } = new DeviceSettings();
        
        [Parameter] public EventCallback<Action> Action { get; set; }
        [Parameter] public bool Disabled { get; set; }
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
            // The two branches use separate sequence numbers, so Blazor treats them as different
            // elements if the device setting changes between renders.
            if (DeviceSettings.IsDrarevex())
            {
                builder.OpenElement(0, "button");
                builder.AddAttribute(1, "class", Class);
                // touchstart fires as soon as the screen is touched, without waiting for the
                // finger to lift.
                builder.AddAttribute(2, "ontouchstart", EventCallback.Factory.Create<TouchEventArgs>(this, OnClick));
                builder.AddAttribute(3, "disabled", Disabled);
                builder.AddContent(4, ChildContent);
                builder.CloseElement();
                return;
            }

            builder.OpenElement(5, "button");
            builder.AddAttribute(6, "class", Class);
            builder.AddAttribute(7, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, OnClick));
            builder.AddAttribute(8, "disabled", Disabled);
            builder.AddContent(9, ChildContent);
            builder.CloseElement();
        }
    }
