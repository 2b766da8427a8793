/*
 * A month calendar to pick a date, starting at InitialDate (or today). OK raises OnSet with the
 * chosen date; Annuleren raises OnSet with no date (SelectedDateTime null).
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;

namespace Minoza.Scale.Shared.Components.Shared;

public class DateInputSelector : ComponentBase
{
    private static readonly string[] DayNames = { "ma", "di", "wo", "do", "vr", "za", "zo" };

    [Parameter]
    public DateTime? InitialDate { get; set; }

    [Parameter]
    public EventCallback<EventArgsDateInputSelector> OnSet { get; set; }

    private DateTime selectedDate = DateTime.Today;
    private DateTime month = new(DateTime.Today.Year, DateTime.Today.Month, 1);

    protected override void OnInitialized()
    {
        selectedDate = (InitialDate ?? DateTime.Today).Date;
        month = new DateTime(selectedDate.Year, selectedDate.Month, 1);
    }

    private void ChangeMonth(int direction)
    {
        BeepService.KeyBeep();
        month = month.AddMonths(direction);
    }

    private void Select(DateTime day)
    {
        BeepService.KeyBeep();
        selectedDate = day;
    }

    private async Task Confirm()
    {
        BeepService.KeyBeep();
        await OnSet.InvokeAsync(new EventArgsDateInputSelector { SelectedDateTime = selectedDate });
    }

    private async Task Cancel()
    {
        BeepService.KeyBeep();
        await OnSet.InvokeAsync(new EventArgsDateInputSelector());
    }

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenElement(0, "div");
        builder.AddAttribute(1, "class", "date-input-selector");

        builder.OpenElement(2, "div");
        builder.AddAttribute(3, "class", "month-header");
        builder.OpenComponent<TouchElement>(4);
        builder.AddAttribute(5, "Class", "month-btn");
        builder.AddAttribute(6, "OnClick", EventCallback.Factory.Create(this, () => ChangeMonth(-1)));
        builder.AddAttribute(7, "ChildContent", (RenderFragment)(content =>
            content.AddMarkupContent(8, "<i class=\"fa fa-chevron-left\"></i>")));
        builder.CloseComponent();
        builder.OpenElement(9, "div");
        builder.AddAttribute(10, "class", "month-title");
        builder.AddContent(11, month.ToString("MMMM yyyy"));
        builder.CloseElement();
        builder.OpenComponent<TouchElement>(12);
        builder.AddAttribute(13, "Class", "month-btn");
        builder.AddAttribute(14, "OnClick", EventCallback.Factory.Create(this, () => ChangeMonth(1)));
        builder.AddAttribute(15, "ChildContent", (RenderFragment)(content =>
            content.AddMarkupContent(16, "<i class=\"fa fa-chevron-right\"></i>")));
        builder.CloseComponent();
        builder.CloseElement();

        builder.OpenElement(17, "div");
        builder.AddAttribute(18, "class", "day-grid");
        foreach (var dayName in DayNames)
        {
            builder.OpenElement(19, "div");
            builder.AddAttribute(20, "class", "day-name");
            builder.AddContent(21, dayName);
            builder.CloseElement();
        }

        // Monday is the first column.
        var leading = ((int)month.DayOfWeek + 6) % 7;
        for (var i = 0; i < leading; i++)
        {
            builder.AddMarkupContent(22, "<div class=\"day empty\"></div>");
        }

        var daysInMonth = DateTime.DaysInMonth(month.Year, month.Month);
        for (var d = 0; d < daysInMonth; d++)
        {
            var day = month.AddDays(d);
            builder.OpenComponent<TouchElement>(23);
            builder.AddAttribute(24, "Class", "day " + (day == selectedDate ? "selected " : "") + (day == DateTime.Today ? "today" : ""));
            builder.AddAttribute(25, "OnClick", EventCallback.Factory.Create(this, () => Select(day)));
            builder.AddAttribute(26, "ChildContent", (RenderFragment)(content => content.AddContent(27, day.Day)));
            builder.CloseComponent();
        }
        builder.CloseElement();

        builder.OpenElement(28, "div");
        builder.AddAttribute(29, "class", "modal-actions");
        builder.OpenComponent<TouchButton>(30);
        builder.AddAttribute(31, "Class", "touch-btn block cancel");
        builder.AddAttribute(32, "OnClick", EventCallback.Factory.Create(this, Cancel));
        builder.AddAttribute(33, "ChildContent", (RenderFragment)(content =>
            content.AddMarkupContent(34, "<span>Annuleren</span>")));
        builder.CloseComponent();
        builder.OpenComponent<TouchButton>(35);
        builder.AddAttribute(36, "Class", "touch-btn gold block");
        builder.AddAttribute(37, "OnClick", EventCallback.Factory.Create(this, Confirm));
        builder.AddAttribute(38, "ChildContent", (RenderFragment)(content =>
            content.AddMarkupContent(39, "<i class=\"fa fa-check\"></i> <span>OK</span>")));
        builder.CloseComponent();
        builder.CloseElement();

        builder.CloseElement();
    }
}
