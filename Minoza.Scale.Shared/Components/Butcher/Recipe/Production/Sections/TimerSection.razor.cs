/*
 * Counts down from StartTime + TotalDuration and hands the remaining time to ChildContent every
 * tick. Without a StartTime the full duration is shown and nothing counts. OnCompleted is raised
 * once, when the countdown reaches zero while shown. With ShowControls the section starts and
 * resets its own countdown.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Minoza.Scale.Shared.Components.Shared;

namespace Minoza.Scale.Shared.Components.Butcher.Recipe.Production.Sections;

public class TimerSection : ComponentBase, IDisposable
{
    /// <summary>
    /// Days, Hours, Minutes and Seconds are the parts of the span, not totals, while
    /// TotalMilliseconds is the whole span; for example, 1 h 30 min 5 s gives Hours 1, Minutes 30,
    /// Seconds 5 and TotalMilliseconds 5405000.
    /// </summary>
    public record RemainingTime(int Days, int Hours, int Minutes, int Seconds, double TotalMilliseconds)
    {
        public static RemainingTime From(TimeSpan time) =>
            new(time.Days, time.Hours, time.Minutes, time.Seconds, time.TotalMilliseconds);
    }

    [Parameter]
    public TimeSpan TotalDuration { get; set; }

    [Parameter]
    public DateTimeOffset? StartTime { get; set; }

    [Parameter]
    public bool ShowControls { get; set; }

    [Parameter]
    public EventCallback OnCompleted { get; set; }

    [Parameter]
    public RenderFragment<RemainingTime>? ChildContent { get; set; }

    private System.Threading.Timer? _timer;
    private DateTimeOffset? _ownStart;
    private bool _completed;
    private bool _parametersSet;
    private DateTimeOffset? _lastStartTime;

    /// <summary>
    /// A StartTime from the parent takes priority over the self-started time; the controls are
    /// hidden in that case.
    /// </summary>
    private DateTimeOffset? Start => StartTime ?? _ownStart;

    private TimeSpan Remaining
    {
        get
        {
            if (Start is not { } start)
            {
                return TotalDuration;
            }

            // Example: a start of 10:00:00 with a 5-minute duration at 10:03:20 leaves 1:40; after
            // 10:05 the value is clamped to zero, so the display never goes negative.
            var remaining = start + TotalDuration - DateTimeOffset.Now;
            return remaining > TimeSpan.Zero ? remaining : TimeSpan.Zero;
        }
    }

    protected override void OnParametersSet()
    {
        // After the first call, only a changed StartTime re-evaluates _completed; other parameter
        // changes leave it as it is.
        if (_parametersSet && StartTime == _lastStartTime)
        {
            return;
        }

        // A countdown that is already over when shown (or restarted) does not raise OnCompleted again.
        _parametersSet = true;
        _lastStartTime = StartTime;
        _completed = Start.HasValue && Remaining <= TimeSpan.Zero;
    }

    protected override void OnInitialized()
    {
        // Fires every 500 ms on a pool thread for the component's whole life, even without a
        // start; InvokeAsync moves Tick onto the component's dispatcher, and the returned task is
        // discarded.
        _timer = new System.Threading.Timer(_ => _ = InvokeAsync(Tick), null, TimeSpan.FromMilliseconds(500), TimeSpan.FromMilliseconds(500));
    }

    private async Task Tick()
    {
        // Re-renders before the completion check, so the tick that reaches zero also shows zero.
        StateHasChanged();
        // _completed lets OnCompleted fire once per countdown; StartOwn, ResetOwn or a new
        // StartTime clear it again.
        if (!_completed && Start.HasValue && Remaining <= TimeSpan.Zero)
        {
            _completed = true;
            await OnCompleted.InvokeAsync();
        }
    }

    private void StartOwn()
    {
        BeepService.KeyBeep();
        _ownStart = DateTimeOffset.Now;
        // Clearing the flag lets this new countdown raise OnCompleted when it ends.
        _completed = false;
    }

    private void ResetOwn()
    {
        BeepService.KeyBeep();
        // With no start, the full duration is shown again and nothing counts.
        _ownStart = null;
        _completed = false;
    }

    public void Dispose()
    {
        // Stops further ticks from re-rendering this component.
        _timer?.Dispose();
    }

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenElement(0, "div");
        // No start gives no state class; otherwise it is "running" or "done".
        builder.AddAttribute(1, "class", "timer-section " + (Start.HasValue ? (Remaining <= TimeSpan.Zero ? "done" : "running") : ""));
        builder.AddContent(2, ChildContent?.Invoke(RemainingTime.From(Remaining)));

        if (ShowControls && StartTime == null)
        {
            builder.OpenElement(3, "div");
            builder.AddAttribute(4, "class", "timer-controls");
            builder.OpenComponent<TouchElement>(5);
            builder.AddAttribute(6, "Class", "action-btn");
            // The button toggles between starting and resetting based on _ownStart, and each
            // branch has its own sequence numbers.
            if (_ownStart == null)
            {
                builder.AddAttribute(7, "OnClick", EventCallback.Factory.Create(this, StartOwn));
                builder.AddAttribute(8, "ChildContent", (RenderFragment)(content =>
                    content.AddMarkupContent(9, "<i class=\"fa fa-play\"></i> Start")));
            }
            else
            {
                builder.AddAttribute(10, "OnClick", EventCallback.Factory.Create(this, ResetOwn));
                builder.AddAttribute(11, "ChildContent", (RenderFragment)(content =>
                    content.AddMarkupContent(12, "<i class=\"fa fa-undo\"></i> Opnieuw")));
            }
            builder.CloseComponent();
            builder.CloseElement();
        }

        builder.CloseElement();
    }
}
