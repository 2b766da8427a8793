/*
 * Runs a step-by-step wizard: step components inside ChildContent register with it, and it renders
 * a numbered step bar, the active step's content and optional Previous/Next buttons. The active
 * position lives in _currentIndex. GoTo moves it, raises OnStepChanged and then reports the new
 * index and step number through the two-way binding callbacks. Parent-supplied CurrentStepId or
 * CurrentStep override the index when parameters are set, and the starting step is chosen once,
 * after the first render that has registered steps.
 */
using MediatR;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using System.Collections.Generic;

namespace Minoza.Scale.Shared.Components.Shared;

public class Wizard : ComponentBase
{
    [Inject]
    private IMediator Mediator { get; set; }
    [Parameter] public bool ShowDefaultNav { get; set; } = true;
    [Parameter] public int CurrentStep { get; set; } = -1;
    [Parameter] public RenderFragment ChildContent { get; set; }
    [Parameter] public int StartAt { get; set; } = 0;
    [Parameter] public int? StartAtId { get; set; } = null;
    [Parameter] public EventCallback<WizardStepChangedEventArgs> OnStepChanged { get; set; }

    // Two-way bindings als je normale mensenindices wilt gebruiken:
    [Parameter] public EventCallback<int> CurrentStepChanged { get; set; }
    [Parameter] public int CurrentStepId { get; set; } = 0;
    [Parameter] public EventCallback<int> CurrentStepIdChanged { get; set; }

    // ---- intern
    private readonly List<WizardStepRegistration> _steps = new();
    private int _currentIndex = 0;
    private bool _didInit;

    /// <summary>
    /// Steps are appended in call order, so a step's index is its registration position; duplicates
    /// are not checked, and the re-render adds its button to the step bar.
    /// </summary>
    internal void RegisterStep(WizardStepRegistration step)
    {
        _steps.Add(step);
        StateHasChanged();
    }

    public async Task GoTo(int index)
    {
        // Out-of-range targets and the current index are ignored, so Next on the last step or Prev
        // on the first fires no events.
        if (index < 0 || index >= _steps.Count || index == _currentIndex)
            return;
        
        var from = _currentIndex;
        _currentIndex = index;
        // OnStepChanged gets the old and new index before the binding callbacks run.
        await NotifyStepChanged(from, _currentIndex);
        await SetTwoWayBinding(_currentIndex);
        StateHasChanged();
    }

    public async Task GoTo(string stepId)
    {
        // Matches the string Id ordinally, so case counts and the first match wins; an unknown id
        // does nothing.
        var idx = _steps.FindIndex(s => string.Equals(s.Id, stepId, StringComparison.Ordinal));
        if (idx >= 0) await GoTo(idx);
    }

    public Task Next() => GoTo(_currentIndex + 1);
    public Task Prev() => GoTo(_currentIndex - 1);

    /// <summary>
    /// A nonzero CurrentStepId wins over CurrentStep, so 0 means "not set". Changes made here raise
    /// no OnStepChanged or binding callbacks.
    /// </summary>
    protected override void OnParametersSet()
    {
        // Wordt uitgevoerd wanneer de oudercomponent de parameters (nieuw) instelt.
        if (CurrentStepId != 0)
        {
            var idx = _steps.FindIndex(s => s.stepId == CurrentStepId);
            if (idx >= 0 && idx != _currentIndex)
            {
                _currentIndex = idx;
            }
        }
        else if (CurrentStep >= 0 && CurrentStep < _steps.Count && CurrentStep != _currentIndex)
        {
            _currentIndex = CurrentStep;
        }
    }
    
    protected override async Task OnAfterRenderAsync(bool firstRender)
    {
        // Guarded by _didInit instead of firstRender because steps register while ChildContent
        // renders, so the list can still be empty after the first render.
        if (!_didInit && _steps.Count > 0)
        {
            _didInit = true;

            // A null StartAtId also passes "is not 0", so it selects the first step registered
            // without a number, if there is one.
            var startIdx = StartAtId is not 0 ? _steps.FindIndex(s => s.stepId == StartAtId) : -1;

            // Without a match StartAt is clamped, e.g. StartAt 5 with 3 steps gives index 2, and
            // -1 gives 0.
            _currentIndex = startIdx >= 0 ? startIdx : Math.Clamp(StartAt, 0, _steps.Count - 1);
            var startStepId = _steps.ElementAtOrDefault(_currentIndex)?.stepId;
            // CurrentStep defaults to -1, so with no parent value this differs and the start index
            // is pushed back to a bound parent.
            if(CurrentStep != _currentIndex || CurrentStepId != (startStepId ?? 0))
                await SetTwoWayBinding(_currentIndex);
            
            StateHasChanged();
        }
    }

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenComponent<CascadingValue<Wizard>>(0);
        builder.AddAttribute(1, "Value", this);
        builder.AddAttribute(2, "ChildContent", (RenderFragment)(content =>
        {
            content.OpenElement(3, "div");
            content.AddAttribute(4, "class", "wizard");

            content.OpenElement(5, "nav");
            content.AddAttribute(6, "class", "wizard-steps");
            for (var i = 0; i < _steps.Count; i++)
            {
                // Each button's click handler needs its own copy of the loop variable.
                var index = i;
                var isActive = i == _currentIndex;
                content.OpenElement(7, "button");
                content.AddAttribute(8, "type", "button");
                content.AddAttribute(9, "class", "wizard-step " + (isActive ? "active" : null));
                content.AddAttribute(10, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => GoTo(index)));
                // Buttons show 1-based numbers, so index 0 shows "1".
                content.AddContent(11, i + 1);
                content.CloseElement();
            }
            content.CloseElement();

            content.OpenElement(12, "div");
            content.AddAttribute(13, "class", "wizard-content");
            // With no steps this yields null and the content area stays empty.
            content.AddContent(14, _steps.ElementAtOrDefault(_currentIndex)?.Content);
            content.CloseElement();

            if (ShowDefaultNav)
            {
                content.OpenElement(15, "div");
                content.AddAttribute(16, "class", "wizard-nav");

                content.OpenElement(17, "button");
                content.AddAttribute(18, "type", "button");
                content.AddAttribute(19, "class", "btn btn-primary");
                content.AddAttribute(20, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, Prev));
                content.AddAttribute(21, "disabled", _currentIndex <= 0);
                content.AddContent(22, "Vorige");
                content.CloseElement();

                content.OpenElement(23, "button");
                content.AddAttribute(24, "type", "button");
                content.AddAttribute(25, "class", "btn btn-primary");
                content.AddAttribute(26, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, Next));
                content.AddAttribute(27, "disabled", _currentIndex >= _steps.Count - 1);
                content.AddContent(28, "Volgende");
                content.CloseElement();

                content.CloseElement();
            }

            content.CloseElement();

            // ChildContent sits inside the cascading value, which is how step components there
            // receive this wizard.
            content.AddContent(29, ChildContent);
        }));
        builder.CloseComponent();
    }

    // ---------- helpers
    private async Task NotifyStepChanged(int from, int to)
    {
        if (OnStepChanged.HasDelegate)
            await OnStepChanged.InvokeAsync(new WizardStepChangedEventArgs(from, to));
    }

    private async Task SetTwoWayBinding(int idx)
    {
        if (CurrentStepChanged.HasDelegate) await CurrentStepChanged.InvokeAsync(idx);
        if (CurrentStepIdChanged.HasDelegate)
        {
            // Steps without a number report 0.
            var currId = _steps.ElementAtOrDefault(idx)?.stepId ?? 0;
            await CurrentStepIdChanged.InvokeAsync(currId);
        }
    }

    // ---- types
    public record WizardStepChangedEventArgs(int From, int To);
    internal record WizardStepRegistration(string Id, int? stepId, RenderFragment Content);
}
