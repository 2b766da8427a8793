/*
 * Drives one production run as a touch-screen walkthrough: it loads the production and its steps
 * through the mediator, keeps a current step index, and renders either that step or a closing
 * summary. Each user action (weighing, timers, manual completion, reopening, navigation) is sent
 * as a mediator request first and then mirrored on the in-memory step objects, so the screen
 * updates without reloading. A weight service from the factory pushes scale changes into the
 * component, and these reach the render only while a weighing step is shown. The summary collects
 * the sticker count, prints labels and only closes the production after printing succeeds.
 */
using Minoza.Scale.Hardware.Loadcell;
using Blazored.Modal;
using Blazored.Modal.Services;
using Minoza.Scale.Data;
using Minoza.Scale.Shared.Components.Butcher.Recipe.Production.Sections;
using Minoza.Scale.Shared.Components.Layout;
using Minoza.Scale.Shared.Components.Shared;
using Minoza.Scale.Shared.Infrastructure.Butcher;
using MediatR;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;

namespace Minoza.Scale.Shared.Components.Butcher.Recipe.Production;

// Geleide walkthrough van een productie, stap voor stap: wegen, wachten met een timer
// of handmatige handelingen. Daarna volgt een overzicht waar stickers geprint worden
// en de productie wordt afgesloten.
[Route("/production/{Id:int}/details")]
[Layout(typeof(StockLayout))]
public class ProductionDetails : ComponentBase, IDisposable
{
    /// <summary>
    /// Added as a valueless attribute to every element this component renders, both through
    /// AddAttribute and inside raw markup strings, so all of its output carries the same marker.
    /// </summary>
    private const string Scope = "b-f0adrxpim1";

    [Inject] private AlertService AlertService { get; set; } = null!;
    [Inject] private WeightFactory WeightFactory { get; set; } = null!;
    [Inject] private NavigationManager NavManager { get; set; } = null!;
    [Inject] private PageStateService PageStateService { get; set; } = null!;
    [Inject] private IMediator Mediator { get; set; } = null!;

    [Parameter] public int Id { get; set; }
    
    /// <summary>
    /// Can be null when no modal provider surrounds the page; Confirm then treats every question as
    /// cancelled.
    /// </summary>
    [CascadingParameter] public IModalService Modal { get; set; }
    
    private bool isLoading;
    private bool showSummary;
    /// <summary>
    /// Set while a print request is in flight; it blocks a second print and drives the disabled
    /// styling of both print buttons.
    /// </summary>
    private bool isPrinting;
    /// <summary>
    /// Number of labels to print, kept between 1 and 50 by ChangeStickerCount.
    /// </summary>
    private int stickerCount = 1;
    
    private RecipeProduction production;
    private List<RecipeProductionStep> steps = new();
    /// <summary>
    /// Index into steps, not a step id; the step's id is what gets persisted as the active step.
    /// </summary>
    private int currentIndex;

    private WeightService weightService;
    /// <summary>
    /// Last scale reading shown by WeightSection and used for the accept button's disabled styling;
    /// refreshed only by OnWeightChanged.
    /// </summary>
    private WeightData weightData = new();

    /// <summary>
    /// Subscribes to the scale before the awaited load, so readings can arrive while the production
    /// is still loading; OnWeightChanged ignores them until a weighing step is current.
    /// </summary>
    protected override async Task OnInitializedAsync()
    {
        isLoading = true;
        PageStateService.SetProperty("Productie", "/recipe/list");
        
        weightService = WeightFactory.GetWeightService();
        weightData = weightService.GetSerialValue();
        weightService.OnChange += OnWeightChanged;

        production = await Mediator.Send(new GetProductionProcess(Id));
        if (production != null)
        {
            steps = production.Steps;
            // Resumes at the stored active step; if that id is no longer among the steps,
            // FindIndex gives -1 and the first open step is used instead.
            var active = steps.FindIndex(s => s.Id == production.ActiveStep);
            currentIndex = active >= 0 ? active : FirstOpenIndex();
            // With no steps there is nothing to walk through, so the summary is shown directly;
            // CurrentStep would be null anyway.
            showSummary = steps.Count == 0;
        }
        
        isLoading = false;
    }

    /// <summary>
    /// Null when the index is out of range, which happens when the list is empty (index 0, count
    /// 0).
    /// </summary>
    private RecipeProductionStep CurrentStep => currentIndex >= 0 && currentIndex < steps.Count
        ? steps[currentIndex]
        : null;

    /// <summary>
    /// False for an empty list, so a production without steps can never be finished from the
    /// summary.
    /// </summary>
    private bool AllCompleted => steps.Count > 0 && steps.All(s => s.DateCompleted != null);

    private static string StepIcon(RecipeProductionStep step)
    {
        return step.Type switch
        {
            StepType.Weigh or StepType.ReWeigh => "fa-scale-balanced",
            StepType.Wait => step.Temperature != null ? "fa-temperature-half" : "fa-clock",
            _ => "fa-hand"
        };
    }

    /// <summary>
    /// Converts the stored local start into the offset type TimerSection expects; null means the
    /// timer has not been started.
    /// </summary>
    private static DateTimeOffset? TimerStart(RecipeProductionStep step)
    {
        return step.StartTime.HasValue ? new DateTimeOffset(step.StartTime.Value) : null;
    }

    /// <summary>
    /// Compares the local clock with start plus duration, e.g. started 10:00 with a 30-minute Time
    /// is done from 10:30 on.
    /// </summary>
    private static bool IsTimerDone(RecipeProductionStep step)
    {
        return step.StartTime.HasValue && DateTime.Now >= step.StartTime.Value + step.Time;
    }

    /// <summary>
    /// Falls back to the last step when all steps are done (3 finished steps give 2) and to 0 for
    /// an empty list, so the result is always a usable index or 0.
    /// </summary>
    private int FirstOpenIndex()
    {
        var index = steps.FindIndex(s => s.DateCompleted == null);
        return index >= 0 ? index : Math.Max(steps.Count - 1, 0);
    }

    /// <summary>
    /// Ignores out-of-range targets, which is how the back button on the first step does nothing;
    /// the index changes locally before the new active step is persisted.
    /// </summary>
    private async Task GoToStep(int index)
    {
        if (index < 0 || index >= steps.Count)
        {
            return;
        }

        BeepService.KeyBeep();
        showSummary = false;
        currentIndex = index;
        await Mediator.Send(new SetActiveProductionStep(Id, steps[index].Id));
    }

    private void ShowSummary()
    {
        BeepService.KeyBeep();
        showSummary = true;
    }

    /// <summary>
    /// From the last step, moving forward opens the summary instead of a non-existent step.
    /// </summary>
    private async Task Next()
    {
        if (currentIndex >= steps.Count - 1)
        {
            ShowSummary();
            return;
        }

        await GoToStep(currentIndex + 1);
    }

    // Eén stap afronden. Bij wegen wordt het gewogen gewicht als weegresultaat
    // opgeslagen. Daarna meteen naar de eerstvolgende open stap.
    private async Task Complete(RecipeProductionStep step, decimal? weighedKg)
    {
        // The request is awaited before the local copy changes, so a throwing request leaves the
        // step shown as open.
        await Mediator.Send(new CompleteProductionStep(step.Id, weighedKg));

        step.DateCompleted = DateTime.Now;
        if (weighedKg.HasValue)
        {
            // The weighed amount overwrites RecipeQuantity, which the summary and the completed
            // line then show as the actual weight; a reopened step keeps this value until weighed
            // again.
            step.RecipeQuantity = weighedKg.Value;
        }

        BeepService.SuccessBeep();

        if (AllCompleted)
        {
            showSummary = true;
            return;
        }

        // Continues forward from the current step, wrapping to the earliest open one: with four
        // steps, finishing step 2 while step 3 is done and step 1 open leads to step 1.
        await GoToStep(FirstOpenIndexAfter(currentIndex));
    }

    private int FirstOpenIndexAfter(int index)
    {
        // FindIndex accepts a start equal to the count, so completing the last step yields -1 here
        // rather than throwing, and the search restarts from the beginning.
        var next = steps.FindIndex(index + 1, s => s.DateCompleted == null);
        return next >= 0 ? next : FirstOpenIndex();
    }

    // Weeg-stap bevestigen met de actuele weegschaalstand.
    private async Task AcceptWeight(RecipeProductionStep step)
    {
        // Reads a fresh value from the scale instead of trusting the cached weightData, falling
        // back to it only when there is no weight service.
        var measured = weightService?.GetSerialValue() ?? weightData;
        if (measured.LoadcellStatus != LoadcellStatus.Ok)
        {
            BeepService.ErrorBeep();
            AlertService.ShowToast("Gewicht is niet stabiel", ToastLevel.Error);
            return;
        }

        var weighed = measured.Weight;
        if (weighed <= 0)
        {
            BeepService.ErrorBeep();
            AlertService.ShowToast("Geen gewicht op de weegschaal", ToastLevel.Error);
            return;
        }

        // The difference is shown as an absolute amount with a direction word, e.g. target 2.000
        // and weighed 2.150 with an Over result reads as 0.150 too much; the user can still accept
        // it.
        var result = RecipeCalculator.Check(weighed, step.Quantity, step.Tolerance);
        if (result != WeighResult.Ok)
        {
            var diff = RecipeCalculator.FormatWeight(Math.Abs(weighed - step.Quantity));
            var direction = result == WeighResult.Over ? "te veel" : "te weinig";
            if (!await Confirm("Afwijking", $"Er is {diff} {direction} gewogen. Toch overnemen?"))
            {
                return;
            }
        }

        await Complete(step, weighed);

        // Tarra terugzetten zodat de volgende stap bij nul begint.
        if (!showSummary && CurrentStep is { } current && RecipeCalculator.IsWeightStep(current.Type)
            && !current.DateCompleted.HasValue)
        {
            weightService?.SetTarra();
        }
    }

    /// <summary>
    /// The local start time is set after the request, from this device's clock, so the countdown
    /// starts at once without reloading the step.
    /// </summary>
    private async Task StartTimer(RecipeProductionStep step)
    {
        BeepService.KeyBeep();
        await Mediator.Send(new Sections.SetRecipeTimer(step.Id));
        step.StartTime = DateTime.Now;
    }

    /// <summary>
    /// Clearing StartTime switches the step back to the start button and the "not started" label.
    /// </summary>
    private async Task ResetTimer(RecipeProductionStep step)
    {
        if (!await Confirm("Timer resetten", "De timer begint dan opnieuw. Weet je het zeker?"))
        {
            return;
        }

        await Mediator.Send(new ResetRecipeTimer(step.Id));
        step.StartTime = null;
    }

    private async Task CompleteTimer(RecipeProductionStep step)
    {
        // Asks for confirmation only while the timer is still running; a finished timer completes
        // without a dialog.
        if (!IsTimerDone(step) && !await Confirm("Timer loopt nog", "Deze stap is nog niet klaar. Toch afronden?"))
        {
            return;
        }

        await Complete(step, null);
    }

    /// <summary>
    /// Plays three success beeps 400 ms apart, then re-renders through InvokeAsync so the done
    /// styling and label of the timer appear without user input.
    /// </summary>
    private async Task TimerCompleted()
    {
        for (var i = 0; i < 3; i++)
        {
            BeepService.SuccessBeep();
            await Task.Delay(400);
        }

        await InvokeAsync(StateHasChanged);
    }

    /// <summary>
    /// Only DateCompleted is cleared locally; a weighed RecipeQuantity remains until the step is
    /// weighed again.
    /// </summary>
    private async Task Reopen(RecipeProductionStep step)
    {
        BeepService.KeyBeep();
        await Mediator.Send(new ReopenProductionStep(step.Id));
        step.DateCompleted = null;
    }

    /// <summary>
    /// Order matters: printing must succeed before the production is finished, so a failed print
    /// leaves the production open on the summary for another try.
    /// </summary>
    private async Task Finish()
    {
        if (!AllCompleted)
        {
            BeepService.ErrorBeep();
            AlertService.ShowToast("Nog niet alle stappen zijn afgerond", ToastLevel.Error);
            return;
        }

        if (!await PrintStickers())
        {
            return;
        }

        await Mediator.Send(new FinishProduction(Id));

        BeepService.SuccessBeep();
        AlertService.ShowToast("Productie afgesloten", ToastLevel.Success);
        NavManager.NavigateTo("/recipe/list", forceLoad: false, replace: false);
    }

    private void ChangeStickerCount(int change)
    {
        BeepService.KeyBeep();
        // Example: at 50 a plus gives 50, at 1 a minus gives 1.
        stickerCount = Math.Clamp(stickerCount + change, 1, 50);
    }

    // Sticker printen via het productie-etiket (PrintProductionLabel). Bij mislukken
    // blijft het overzicht staan om het opnieuw te proberen.
    private async Task<bool> PrintStickers()
    {
        // A second tap while printing returns false, which also stops Finish from closing the
        // production during a running print.
        if (isPrinting)
        {
            return false;
        }

        isPrinting = true;
        try
        {
            // Both a false result and an exception lead to the same error beep and toast; the
            // finally block always clears the busy flag, even after an exception.
            var printed = await Mediator.Send(new PrintProductionLabel(Id, stickerCount));
            if (printed)
            {
                return true;
            }

            BeepService.ErrorBeep();
            AlertService.ShowToast("Sticker printen mislukt", ToastLevel.Error);
            return false;
        }
        catch (Exception)
        {
            BeepService.ErrorBeep();
            AlertService.ShowToast("Sticker printen mislukt", ToastLevel.Error);
            return false;
        }
        finally
        {
            isPrinting = false;
        }
    }

    /// <summary>
    /// The batch number is read with a null check, so the dialog text is still built when no
    /// production is loaded.
    /// </summary>
    private async Task Abort()
    {
        if (!await Confirm("Productie afbreken", $"Weet je zeker dat je batch {production?.BatchNumber} wilt afbreken?"))
        {
            return;
        }

        await Mediator.Send(new AbortProduction(Id));
        NavManager.NavigateTo("/recipe/list", forceLoad: false, replace: false);
    }

    /// <summary>
    /// Returns true only when the dialog was not cancelled and returned the boolean true; any other
    /// data counts as no.
    /// </summary>
    private async Task<bool> Confirm(string title, string message)
    {
        if (Modal == null)
        {
            return false;
        }

        BeepService.KeyBeep();
        var parameters = new ModalParameters();
        parameters.Add("Title", title);
        parameters.Add("Message", message);
        var options = new ModalOptions
        {
            HideHeader = true, DisableBackgroundCancel = true, Position = ModalPosition.TopCenter
        };
        var result = await Modal.Show<ConfirmModal>(null, parameters, options).Result;
        return !result.Cancelled && result.Data is true;
    }

    /// <summary>
    /// Tare and Zero are passed to WeightSection as its tare and zero callbacks; they act on the
    /// scale without touching any step.
    /// </summary>
    private void Tare()
    {
        BeepService.KeyBeep();
        weightService?.SetTarra();
    }

    private void Zero()
    {
        BeepService.KeyBeep();
        weightService?.SetNull();
    }

    /// <summary>
    /// Readings are ignored unless a weighing step is shown; InvokeAsync moves the refresh onto the
    /// component's render context, since the event can fire from outside it.
    /// </summary>
    private async void OnWeightChanged()
    {
        if (showSummary || CurrentStep == null || !RecipeCalculator.IsWeightStep(CurrentStep.Type))
        {
            return;
        }

        await InvokeAsync(() =>
        {
            weightData = weightService.GetSerialValue();
            StateHasChanged();
        });
    }

    /// <summary>
    /// Unsubscribing keeps the weight service from calling into this component after it has left
    /// the page.
    /// </summary>
    public void Dispose()
    {
        if (weightService != null)
        {
            weightService.OnChange -= OnWeightChanged;
        }
    }

    /// <summary>
    /// Renders a loader while loading, a not-found message when the request returned no production,
    /// and otherwise the header, the step strip and either the summary or the current step.
    /// </summary>
    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        if (isLoading)
        {
            builder.OpenComponent<ScaleLoader>(0);
            builder.CloseComponent();
            return;
        }

        if (production == null)
        {
            builder.AddMarkupContent(1,
                $"<div class=\"production-container\" {Scope}><div class=\"not-found\" {Scope}>Productie niet gevonden</div></div>");
            return;
        }

        builder.OpenElement(2, "div");
        builder.AddAttribute(3, "class", "production-container");
        builder.AddAttribute(4, Scope);

        RenderHeader(builder);
        RenderStepStrip(builder);

        if (showSummary)
        {
            RenderSummary(builder);
        }
        else if (CurrentStep is { } step)
        {
            RenderStep(builder, step);
        }

        builder.CloseElement();
    }

    /// <summary>
    /// The text is inserted as raw markup and not escaped, so entities such as &amp;amp; in a
    /// button label render as characters.
    /// </summary>
    private static string IconMarkup(string icon, string text = "")
    {
        return $"<i class=\"fa {icon}\" {Scope}></i>{text}";
    }

    /// <summary>
    /// Each call uses the five sequence numbers from sequence to sequence + 4, which is why callers
    /// leave gaps of at least five between calls.
    /// </summary>
    private static void AddTouch(RenderTreeBuilder builder, int sequence, string cssClass, EventCallback onClick, string markup)
    {
        builder.OpenComponent<TouchElement>(sequence);
        builder.AddAttribute(sequence + 1, "Class", cssClass);
        builder.AddAttribute(sequence + 2, "OnClick", onClick);
        builder.AddAttribute(sequence + 3, "ChildContent",
            (RenderFragment)(content => content.AddMarkupContent(sequence + 4, markup)));
        builder.CloseComponent();
    }

    private void RenderHeader(RenderTreeBuilder builder)
    {
        builder.OpenElement(5, "div");
        builder.AddAttribute(6, "class", "production-header");
        builder.AddAttribute(7, Scope);

        builder.OpenElement(8, "div");
        builder.AddAttribute(9, "class", "title");
        builder.AddAttribute(10, Scope);
        builder.OpenElement(11, "span");
        builder.AddAttribute(12, "class", "name");
        builder.AddAttribute(13, Scope);
        builder.AddContent(14, production.Name);
        builder.CloseElement();
        builder.AddMarkupContent(15, "\n");
        builder.OpenElement(16, "span");
        builder.AddAttribute(17, "class", "meta");
        builder.AddAttribute(18, Scope);
        builder.AddContent(19, "Batch ");
        builder.AddContent(20, production.BatchNumber);
        builder.AddMarkupContent(21, " · ");
        builder.AddContent(22, RecipeCalculator.FormatWeight(production.TotalWeight));
        builder.CloseElement();
        builder.CloseElement();

        builder.AddMarkupContent(23, "\n");
        builder.OpenElement(24, "div");
        builder.AddAttribute(25, "class", "progress-text");
        builder.AddAttribute(26, Scope);
        if (showSummary)
        {
            builder.AddMarkupContent(27, $"<span {Scope}>Overzicht</span>");
        }
        else
        {
            builder.OpenElement(28, "span");
            builder.AddAttribute(29, Scope);
            builder.AddContent(30, "Stap ");
            // Shown as one-based, e.g. index 2 of 5 steps reads "Stap 3 / 5".
            builder.AddContent(31, currentIndex + 1);
            builder.AddContent(32, " / ");
            builder.AddContent(33, steps.Count);
            builder.CloseElement();
        }
        builder.CloseElement();

        builder.AddMarkupContent(34, "\n");
        AddTouch(builder, 35, "abort-btn", EventCallback.Factory.Create(this, Abort), IconMarkup("fa-times"));

        builder.CloseElement();
    }

    private void RenderStepStrip(RenderTreeBuilder builder)
    {
        builder.AddMarkupContent(40, "\n");
        builder.OpenElement(41, "div");
        builder.AddAttribute(42, "class", "step-strip");
        builder.AddAttribute(43, Scope);

        // All strip items share the same sequence numbers and no keys are set, so items are
        // matched by position between renders.
        for (var i = 0; i < steps.Count; i++)
        {
            // Copies the loop variable because a for-loop variable is shared across iterations;
            // without the copy every button would navigate to steps.Count and be ignored by
            // GoToStep.
            var index = i;
            var step = steps[index];
            // Classes combine independently, e.g. a finished step being viewed gets "strip-item
            // done active"; no step is marked active while the summary is shown.
            var cssClass = "strip-item " + (step.DateCompleted.HasValue ? "done" : "") + " "
                           + (!showSummary && index == currentIndex ? "active" : "");
            AddTouch(builder, 44, cssClass, EventCallback.Factory.Create(this, () => GoToStep(index)),
                IconMarkup(StepIcon(step)));
        }

        // The summary item is marked done only when every step is finished, matching the rule
        // Finish enforces.
        var summaryClass = "strip-item summary " + (showSummary ? "active" : "") + " " + (AllCompleted ? "done" : "");
        AddTouch(builder, 51, summaryClass, EventCallback.Factory.Create(this, ShowSummary),
            IconMarkup("fa-flag-checkered"));

        builder.CloseElement();
    }

    private void RenderSummary(RenderTreeBuilder builder)
    {
        builder.OpenElement(56, "div");
        builder.AddAttribute(57, "class", "summary");
        builder.AddAttribute(58, Scope);

        builder.OpenElement(59, "div");
        builder.AddAttribute(60, "class", "summary-list");
        builder.AddAttribute(61, Scope);
        foreach (var row in steps)
        {
            var completed = row.DateCompleted.HasValue;

            builder.OpenElement(62, "div");
            builder.AddAttribute(63, "class", "summary-row " + (completed ? "" : "open"));
            builder.AddAttribute(64, Scope);

            builder.OpenElement(65, "span");
            builder.AddAttribute(66, "class", "step-name");
            builder.AddAttribute(67, Scope);
            builder.OpenElement(68, "i");
            builder.AddAttribute(69, "class", "fa " + StepIcon(row));
            builder.AddAttribute(70, Scope);
            builder.CloseElement();
            builder.AddContent(71, " ");
            builder.AddContent(72, row.Name);
            builder.CloseElement();

            if (RecipeCalculator.IsWeightStep(row.Type))
            {
                // The actual weight gets the lowercased result name as a class (e.g. "ok" or
                // "over") only for completed rows; open rows show a dash.
                var result = RecipeCalculator.Check(row.RecipeQuantity, row.Quantity, row.Tolerance);
                builder.OpenElement(73, "span");
                builder.AddAttribute(74, "class", "target");
                builder.AddAttribute(75, Scope);
                builder.AddContent(76, RecipeCalculator.FormatWeight(row.Quantity));
                builder.CloseElement();
                builder.AddMarkupContent(77, "\n");
                builder.OpenElement(78, "span");
                builder.AddAttribute(79, "class", "actual " + (completed ? result.ToString().ToLowerInvariant() : ""));
                builder.AddAttribute(80, Scope);
                builder.AddContent(81, completed ? RecipeCalculator.FormatWeight(row.RecipeQuantity) : "-");
                builder.CloseElement();
            }
            else
            {
                builder.OpenElement(82, "span");
                builder.AddAttribute(83, "class", "target");
                builder.AddAttribute(84, Scope);
                builder.AddContent(85, row.Type == StepType.Wait ? RecipeCalculator.FormatDuration(row.Time) : "");
                builder.CloseElement();
                // An empty actual cell keeps non-weighing rows with the same number of columns as
                // weighing rows.
                builder.AddMarkupContent(86, $"\n<span class=\"actual\" {Scope}></span>");
            }

            builder.OpenElement(87, "span");
            builder.AddAttribute(88, "class", "state");
            builder.AddAttribute(89, Scope);
            builder.OpenElement(90, "i");
            builder.AddAttribute(91, "class", "fa " + (completed ? "fa-check-circle" : "fa-circle"));
            builder.AddAttribute(92, Scope);
            builder.CloseElement();
            builder.CloseElement();

            builder.CloseElement();
        }
        builder.CloseElement();

        builder.AddMarkupContent(93, "\n");
        builder.OpenElement(94, "div");
        builder.AddAttribute(95, "class", "actions");
        builder.AddAttribute(96, Scope);

        AddTouch(builder, 97, "action-btn secondary",
            EventCallback.Factory.Create(this, () => GoToStep(FirstOpenIndex())), IconMarkup("fa-arrow-left"));

        builder.AddMarkupContent(102, "\n");
        builder.OpenElement(103, "div");
        builder.AddAttribute(104, "class", "sticker-count");
        builder.AddAttribute(105, Scope);
        AddTouch(builder, 106, "step", EventCallback.Factory.Create(this, () => ChangeStickerCount(-1)),
            IconMarkup("fa-minus"));
        builder.AddMarkupContent(111, "\n");
        builder.OpenElement(112, "div");
        builder.AddAttribute(113, "class", "count");
        builder.AddAttribute(114, Scope);
        builder.OpenElement(115, "span");
        builder.AddAttribute(116, "class", "value");
        builder.AddAttribute(117, Scope);
        builder.AddContent(118, stickerCount);
        builder.CloseElement();
        builder.AddMarkupContent(119, "\n");
        builder.OpenElement(120, "span");
        builder.AddAttribute(121, "class", "label");
        builder.AddAttribute(122, Scope);
        builder.AddContent(123, "sticker");
        // Adds the plural ending for any count other than one.
        builder.AddContent(124, stickerCount == 1 ? "" : "s");
        builder.CloseElement();
        builder.CloseElement();
        builder.AddMarkupContent(125, "\n");
        AddTouch(builder, 126, "step", EventCallback.Factory.Create(this, () => ChangeStickerCount(1)),
            IconMarkup("fa-plus"));
        builder.CloseElement();

        builder.AddMarkupContent(131, "\n");
        // The disabled class only changes the look; PrintStickers itself refuses a second call
        // while printing.
        AddTouch(builder, 132, "action-btn secondary " + (isPrinting ? "disabled" : ""),
            EventCallback.Factory.Create(this, PrintStickers), IconMarkup("fa-print"));

        builder.AddMarkupContent(137, "\n");
        // Styled as disabled unless all steps are done and no print is running; Finish checks
        // completion again on its own.
        AddTouch(builder, 138, "action-btn primary " + (AllCompleted && !isPrinting ? "" : "disabled"),
            EventCallback.Factory.Create(this, Finish), IconMarkup("fa-check", " Afsluiten &amp; printen"));

        builder.CloseElement();
        builder.CloseElement();
    }

    private void RenderStep(RenderTreeBuilder builder, RecipeProductionStep step)
    {
        var isWeightStep = RecipeCalculator.IsWeightStep(step.Type);

        builder.OpenElement(143, "div");
        builder.AddAttribute(144, "class", "step-body");
        builder.AddAttribute(145, Scope);

        builder.OpenElement(146, "div");
        builder.AddAttribute(147, "class", "step-card");
        builder.AddAttribute(148, Scope);

        builder.OpenElement(149, "div");
        builder.AddAttribute(150, "class", "step-title");
        builder.AddAttribute(151, Scope);
        builder.OpenElement(152, "i");
        builder.AddAttribute(153, "class", "fa " + StepIcon(step));
        builder.AddAttribute(154, Scope);
        builder.CloseElement();
        builder.AddMarkupContent(155, "\n");
        builder.AddContent(156, step.Name);
        builder.CloseElement();

        builder.AddMarkupContent(157, "\n");
        builder.OpenElement(158, "div");
        builder.AddAttribute(159, "class", "chips");
        builder.AddAttribute(160, Scope);
        // A step can show several chips at once, e.g. a wait step with a temperature shows both a
        // duration and a temperature chip.
        if (isWeightStep)
        {
            builder.OpenElement(161, "span");
            builder.AddAttribute(162, "class", "chip");
            builder.AddAttribute(163, Scope);
            builder.AddMarkupContent(164, IconMarkup("fa-scale-balanced", " "));
            builder.AddContent(165, RecipeCalculator.FormatWeight(step.Quantity));
            builder.CloseElement();
        }
        if (step.Type == StepType.Wait)
        {
            builder.OpenElement(166, "span");
            builder.AddAttribute(167, "class", "chip");
            builder.AddAttribute(168, Scope);
            builder.AddMarkupContent(169, IconMarkup("fa-clock", " "));
            builder.AddContent(170, RecipeCalculator.FormatDuration(step.Time));
            builder.CloseElement();
        }
        if (step.Temperature is { } chipTemperature)
        {
            builder.OpenElement(171, "span");
            builder.AddAttribute(172, "class", "chip temperature");
            builder.AddAttribute(173, Scope);
            builder.AddMarkupContent(174, IconMarkup("fa-temperature-half", " "));
            // The format drops a zero decimal, so 4 shows as "4" and 3.5 as "3.5".
            builder.AddContent(175, chipTemperature.ToString("0.#"));
            builder.AddMarkupContent(176, " °C");
            builder.CloseElement();
        }
        builder.CloseElement();

        builder.AddMarkupContent(177, "\n");
        builder.OpenElement(178, "div");
        builder.AddAttribute(179, "class", "description");
        builder.AddAttribute(180, Scope);
        builder.AddContent(181, step.Description);
        builder.CloseElement();

        if (step.DateCompleted.HasValue)
        {
            builder.OpenElement(182, "div");
            builder.AddAttribute(183, "class", "completed");
            builder.AddAttribute(184, Scope);
            builder.AddMarkupContent(185, IconMarkup("fa-check-circle", "\nAfgerond om "));
            builder.AddContent(186, step.DateCompleted.Value.ToString("HH:mm"));
            if (isWeightStep)
            {
                builder.OpenElement(187, "span");
                builder.AddAttribute(188, Scope);
                builder.AddMarkupContent(189, " · gewogen ");
                builder.AddContent(190, RecipeCalculator.FormatWeight(step.RecipeQuantity));
                builder.CloseElement();
            }
            builder.CloseElement();
        }
        builder.CloseElement();

        builder.AddMarkupContent(191, "\n");
        builder.OpenElement(192, "div");
        builder.AddAttribute(193, "class", "step-panel");
        builder.AddAttribute(194, Scope);
        // A completed weighing step fails this test and also the wait test, so it falls through to
        // the static panel with a check icon.
        if (isWeightStep && !step.DateCompleted.HasValue)
        {
            builder.OpenComponent<WeightSection>(195);
            builder.AddAttribute(196, "WeightData", weightData);
            builder.AddAttribute(197, "TargetKg", step.Quantity);
            builder.AddAttribute(198, "TolerancePercentage", step.Tolerance);
            builder.AddAttribute(199, "OnTare", EventCallback.Factory.Create(this, Tare));
            builder.AddAttribute(200, "OnZero", EventCallback.Factory.Create(this, Zero));
            builder.CloseComponent();
        }
        else if (step.Type == StepType.Wait)
        {
            RenderTimerPanel(builder, step);
        }
        else
        {
            var completed = step.DateCompleted.HasValue;
            builder.OpenElement(228, "div");
            builder.AddAttribute(229, "class", "panel-icon " + (completed ? "done" : ""));
            builder.AddAttribute(230, Scope);
            builder.OpenElement(231, "i");
            builder.AddAttribute(232, "class", "fa " + (completed ? "fa-check-circle" : StepIcon(step)));
            builder.AddAttribute(233, Scope);
            builder.CloseElement();
            builder.CloseElement();
        }
        builder.CloseElement();

        builder.CloseElement();

        RenderStepActions(builder, step, isWeightStep);
    }

    private void RenderTimerPanel(RenderTreeBuilder builder, RecipeProductionStep step)
    {
        builder.OpenElement(201, "div");
        // Re-evaluated on each render, so the done styling depends on TimerCompleted or other
        // events causing a re-render.
        builder.AddAttribute(202, "class", "timer-panel " + (IsTimerDone(step) ? "done" : ""));
        builder.AddAttribute(203, Scope);

        builder.OpenComponent<TimerSection>(204);
        builder.AddAttribute(205, "TotalDuration", step.Time);
        builder.AddAttribute(206, "StartTime", TimerStart(step));
        builder.AddAttribute(207, "ShowControls", false);
        builder.AddAttribute(208, "OnCompleted", EventCallback.Factory.Create(this, TimerCompleted));
        builder.AddAttribute(209, "ChildContent", (RenderFragment<TimerSection.RemainingTime>)(remaining => content =>
        {
            // Days are folded into hours, e.g. 1 day, 2 h, 5 min, 7 s shows "26:05:07", while 4
            // min 9 s shows "4:09".
            var hours = remaining.Days * 24 + remaining.Hours;

            content.OpenElement(210, "div");
            content.AddAttribute(211, "class", "clock");
            content.AddAttribute(212, Scope);
            content.AddContent(213, hours > 0 ? $"{hours}:" : "");
            content.AddContent(214, remaining.Minutes.ToString(hours > 0 ? "00" : "0"));
            content.AddContent(215, ":");
            content.AddContent(216, remaining.Seconds.ToString("00"));
            content.CloseElement();

            content.AddMarkupContent(217, "\n");
            content.OpenElement(218, "div");
            content.AddAttribute(219, "class", "clock-label");
            content.AddAttribute(220, Scope);
            // "Klaar!" relies on the remaining time reported by TimerSection reaching zero or
            // below, not on IsTimerDone.
            content.AddContent(221, !step.StartTime.HasValue
                ? "Nog niet gestart"
                : remaining.TotalMilliseconds <= 0 ? "Klaar!" : "Resterend");
            content.CloseElement();
        }));
        // Keying by step id makes Blazor create a new TimerSection when moving between two wait
        // steps, instead of reusing one with the previous step's state.
        builder.SetKey(step.Id);
        builder.CloseComponent();

        if (step.Temperature is { } temperature)
        {
            builder.OpenElement(222, "div");
            builder.AddAttribute(223, "class", "temperature");
            builder.AddAttribute(224, Scope);
            builder.AddMarkupContent(225, IconMarkup("fa-temperature-half", " "));
            builder.AddContent(226, temperature.ToString("0.#"));
            builder.AddMarkupContent(227, " °C");
            builder.CloseElement();
        }

        builder.CloseElement();
    }

    private void RenderStepActions(RenderTreeBuilder builder, RecipeProductionStep step, bool isWeightStep)
    {
        builder.OpenElement(234, "div");
        builder.AddAttribute(235, "class", "actions");
        builder.AddAttribute(236, Scope);

        // The disabled class on the first step is only visual; GoToStep ignores index -1 anyway.
        AddTouch(builder, 237, "action-btn secondary " + (currentIndex == 0 ? "disabled" : ""),
            EventCallback.Factory.Create(this, () => GoToStep(currentIndex - 1)), IconMarkup("fa-arrow-left"));

        // A completed step of any type offers only reopen and next; the branches below apply only
        // to open steps.
        if (step.DateCompleted.HasValue)
        {
            AddTouch(builder, 242, "action-btn secondary",
                EventCallback.Factory.Create(this, () => Reopen(step)), IconMarkup("fa-undo", " Opnieuw"));
            builder.AddMarkupContent(247, "\n");
            AddTouch(builder, 248, "action-btn primary",
                EventCallback.Factory.Create(this, Next), $"Volgende {IconMarkup("fa-arrow-right")}");
        }
        else if (isWeightStep)
        {
            // Disabled styling follows the last pushed reading, while AcceptWeight reads and
            // checks the scale again when tapped.
            AddTouch(builder, 253, "action-btn primary " + (weightData.LoadcellStatus == LoadcellStatus.Ok ? "" : "disabled"),
                EventCallback.Factory.Create(this, () => AcceptWeight(step)), IconMarkup("fa-check", " Gewicht overnemen"));
        }
        else if (step.Type == StepType.Wait)
        {
            if (!step.StartTime.HasValue)
            {
                AddTouch(builder, 258, "action-btn primary",
                    EventCallback.Factory.Create(this, () => StartTimer(step)), IconMarkup("fa-play", " Start timer"));
            }
            else
            {
                AddTouch(builder, 263, "action-btn secondary",
                    EventCallback.Factory.Create(this, () => ResetTimer(step)), IconMarkup("fa-redo", " Reset"));
                builder.AddMarkupContent(268, "\n");
                // The "waiting" class marks a running timer; tapping it then asks for confirmation
                // in CompleteTimer.
                AddTouch(builder, 269, "action-btn primary " + (IsTimerDone(step) ? "" : "waiting"),
                    EventCallback.Factory.Create(this, () => CompleteTimer(step)), IconMarkup("fa-check", " Klaar"));
            }
        }
        else
        {
            // Manual steps complete directly without a confirmation and store no weight.
            AddTouch(builder, 274, "action-btn primary",
                EventCallback.Factory.Create(this, () => Complete(step, null)), IconMarkup("fa-check", " Gedaan"));
        }

        builder.CloseElement();
    }
}
