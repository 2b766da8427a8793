/*
 * Walks a cook through one recipe on a kitchen scale, one screen per step, with every quantity
 * multiplied by the factor taken from the query string. OnParametersSet turns the recipe into a
 * flat list of run steps: tare prompts, weigh or count items, instructions, and a closing summary.
 * BuildRenderTree draws only the step at _index, and Next and Previous move that index. Next also
 * records weighed amounts and tares the scale before the following weigh step. A one-second timer
 * drives the instruction countdowns and the alarm beeps, and OnWeightChanged beeps once each time
 * the live weight first lands on target.
 */
using System.Globalization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Routing;
using Minoza.Kitchen.Core;
using Minoza.Kitchen.Core.Contracts;
using Minoza.Kitchen.Scale.Components.Shared;
using Minoza.Kitchen.Scale.Services;

namespace Minoza.Kitchen.Scale.Components.Pages;

/// <summary>
/// Stap-voor-stap handleiding: start, ingrediënten afwegen met doelgewicht en duidelijke
/// te-veel-indicatie, tarra resetten, instructies met timers en het eindproduct wegen.
/// De gehele maten worden met de factor geschaald.
/// </summary>
[Route("/recepten/{RecipeId:int}/bereiden")]
public class RecipeRun : LiveComponent
{
    /// <summary>
    /// Route value used to look up the recipe and passed on in the label link at the finish.
    /// </summary>
    [Parameter]
    public int RecipeId { get; set; }

    /// <summary>Het gekozen aantal bakken; het recept wordt lineair geschaald.</summary>
    [Parameter, SupplyParameterFromQuery(Name = "factor")]
    public string? FactorText { get; set; }

    [Inject]
    private NavigationManager Navigation { get; set; } = default!;

    [Inject]
    private KitchenStore Store { get; set; } = default!;

    /// <summary>
    /// Falls back to 1 for a missing, unparsable, zero or negative value, so "2.5" scales by 2.5
    /// while "0" or "abc" leave quantities unscaled; parsing is culture-invariant, so the decimal
    /// separator is always a dot.
    /// </summary>
    private decimal Factor => decimal.TryParse(FactorText, NumberStyles.Number,
        CultureInfo.InvariantCulture, out var f) && f > 0 ? f : 1m;

    private RecipeDto? _recipe;
    /// <summary>
    /// Flat list built by OnParametersSet; whenever a recipe was found it always ends with exactly
    /// one Finish step.
    /// </summary>
    private List<RunStep> _steps = [];
    /// <summary>
    /// Position in _steps of the step on screen; Next and Previous keep it within bounds.
    /// </summary>
    private int _index;
    /// <summary>
    /// Timer end times keyed by step index, so each instruction keeps its own countdown while the
    /// cook moves to other steps.
    /// </summary>
    private readonly Dictionary<int, DateTime> _timers = [];
    /// <summary>
    /// Step indexes whose alarm has already fired, so an expired timer beeps only once until it is
    /// started again.
    /// </summary>
    private readonly HashSet<int> _rang = [];
    /// <summary>
    /// Name and final weight of each weighed ingredient, shown on the finish screen; a name appears
    /// at most once.
    /// </summary>
    private readonly List<(string Name, int Grams)> _weighed = [];
    private System.Threading.Timer? _ticker;
    /// <summary>
    /// Whether the previous weight reading was on target, so the success beep fires only on the
    /// transition into the target band.
    /// </summary>
    private bool _wasOnTarget;
    /// <summary>
    /// Set by Tick when a timer expires and cleared by clicking the toast.
    /// </summary>
    private bool _alarm;

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        // The recipe may be missing for this id, and then only a message with a link back is
        // rendered.
        if (_recipe is null)
        {
            builder.AddMarkupContent(0, "<div class=\"empty\">Dit recept bestaat niet meer. <a href=\"recepten\">Terug</a></div>");
            return;
        }

        builder.OpenElement(1, "div");
        builder.AddAttribute(2, "class", "page-title");
        builder.OpenElement(3, "h1");
        builder.AddContent(4, _recipe.Name);
        builder.CloseElement();
        builder.AddMarkupContent(5, "\n");
        builder.OpenElement(6, "span");
        builder.AddAttribute(7, "class", "muted");
        builder.AddContent(8, QuantityUnitInfo.Format(_recipe.YieldQuantity * Factor, _recipe.YieldUnit));
        builder.AddMarkupContent(9, " · stap ");
        builder.AddContent(10, _index + 1);
        builder.AddContent(11, " van ");
        builder.AddContent(12, _steps.Count);
        builder.CloseElement();
        builder.CloseElement();

        // Fraction of steps reached, counting the current one; at step 3 of 8 this gives 37.5.
        // _steps is never empty here, because a found recipe always yields at least the Finish
        // step.
        var done = (_index + 1) * 100d / _steps.Count;
        builder.OpenElement(14, "div");
        builder.AddAttribute(15, "class", "progress");
        builder.AddAttribute(16, "style", "height: 10px; margin-bottom: 18px");
        builder.OpenElement(17, "div");
        builder.AddAttribute(18, "class", "bar");
        builder.AddAttribute(19, "style", "width: " + done.ToString(CultureInfo.InvariantCulture) + "%");
        builder.CloseElement();
        builder.CloseElement();

        var step = _steps[_index];
        // Each branch reads only the RunStep fields that its kind fills in.
        switch (step.Kind)
        {
            case StepKind.Start:
                RenderStart(builder, step);
                break;
            case StepKind.Weigh:
                RenderWeigh(builder, step);
                break;
            case StepKind.Count:
                RenderCount(builder, step);
                break;
            case StepKind.Instruction:
                RenderInstruction(builder, step);
                break;
            case StepKind.Finish:
                RenderFinish(builder);
                break;
        }

        // Finish renders its own buttons, so the previous/next bar is left out there.
        if (step.Kind != StepKind.Finish)
        {
            builder.OpenElement(164, "div");
            builder.AddAttribute(165, "style", "display: flex; gap: 12px; margin-top: 24px");
            builder.OpenElement(166, "button");
            builder.AddAttribute(167, "class", "btn");
            // Disabled on the first step, although Previous also clamps the index at zero.
            builder.AddAttribute(168, "disabled", _index == 0);
            builder.AddAttribute(169, "onclick", EventCallback.Factory.Create(this, Previous));
            builder.AddMarkupContent(170, "<i class=\"fa fa-arrow-left\"></i> Vorige");
            builder.CloseElement();
            builder.AddMarkupContent(171, "\n<div style=\"flex: 1\"></div>\n");
            builder.OpenElement(172, "button");
            builder.AddAttribute(173, "class", "btn primary big");
            builder.AddAttribute(174, "onclick", EventCallback.Factory.Create(this, Next));
            // On a Start step the forward button confirms that the bowl is placed, and Next then
            // tares the scale when a weigh step follows.
            builder.AddContent(175, step.Kind == StepKind.Start ? "Bak staat klaar" : "Volgende");
            builder.AddMarkupContent(176, " <i class=\"fa fa-arrow-right\"></i>");
            builder.CloseElement();
            builder.CloseElement();
        }

        if (_alarm)
        {
            builder.OpenElement(177, "div");
            builder.AddAttribute(178, "class", "toast info");
            builder.AddAttribute(179, "onclick", EventCallback.Factory.Create(this, () => _alarm = false));
            builder.AddMarkupContent(180, "<i class=\"fa fa-bell\"></i> Een timer is afgelopen");
            builder.CloseElement();
        }
    }

    private void RenderStart(RenderTreeBuilder builder, RunStep step)
    {
        // A repeat Start appears after instructions, when another weighing round begins; it gives
        // a shorter prompt and no allergen overview.
        if (step.Again)
        {
            builder.OpenElement(20, "div");
            builder.AddAttribute(21, "class", "grid-2");
            builder.AddMarkupContent(22,
                "<div class=\"stack\"><div class=\"muted\">Weer wegen</div>\n" +
                "<h2><i class=\"fa fa-bowl-food\"></i> Zet een bak op de weegschaal</h2>\n" +
                "<p class=\"muted\">Een lege bak, of de bak waar je in verder weegt. Bij <strong>Bak staat klaar</strong> gaat de weegschaal naar nul.</p></div>\n");
            builder.OpenComponent<WeightPanel>(23);
            builder.CloseComponent();
            builder.CloseElement();
            return;
        }

        // Combines the allergen flags of every ingredient with bitwise OR, starting from None, so
        // the first screen shows everything the finished recipe contains.
        var allergens = _recipe!.Ingredients.Aggregate(Allergens.None, (all, i) => all | i.Allergens);

        builder.OpenElement(24, "div");
        builder.AddAttribute(25, "class", "grid-2");
        builder.OpenElement(26, "div");
        builder.AddAttribute(27, "class", "stack");
        builder.AddMarkupContent(28, "<h2><i class=\"fa fa-bowl-food\"></i> Zet een lege bak op de weegschaal</h2>\n");
        builder.AddMarkupContent(29, "<p class=\"muted\">Druk daarna op <strong>Tarra</strong>. De ingrediënten worden in deze bak afgewogen; na elk ingrediënt gaat de weegschaal vanzelf weer naar nul.</p>\n");
        builder.OpenComponent<AllergenList>(30);
        builder.AddAttribute(31, "Allergens", allergens);
        builder.CloseComponent();
        builder.CloseElement();
        builder.AddMarkupContent(32, "\n");
        builder.OpenComponent<WeightPanel>(33);
        builder.CloseComponent();
        builder.CloseElement();
    }

    private void RenderWeigh(RenderTreeBuilder builder, RunStep step)
    {
        var ingredient = step.Ingredient!;
        var target = step.TargetGrams;
        // Classifies the live weight against the scaled target, and the result picks the panel
        // colour, the status text and the bar style below.
        var progress = RecipeScaler.Progress(target, WeightGrams);
        var tolerance = RecipeScaler.ToleranceGrams(target);
        // The bar runs to 125% of the target, so overshoot stays visible; with target 200 and
        // tolerance 5, barMax is 250, the target band starts at 78% and is 4% wide.
        var barMax = target * 1.25m;

        builder.OpenElement(34, "div");
        builder.AddAttribute(35, "class", "grid-2");

        builder.OpenElement(36, "div");
        builder.AddAttribute(37, "class", "stack");
        builder.AddMarkupContent(38, "<div class=\"muted\">Afwegen</div>\n");
        builder.OpenElement(39, "h1");
        builder.AddAttribute(40, "style", "font-size: 2.4rem");
        builder.AddContent(41, ingredient.Name);
        builder.CloseElement();
        if (!string.IsNullOrWhiteSpace(ingredient.Note))
        {
            builder.OpenElement(42, "div");
            builder.AddAttribute(43, "class", "muted");
            builder.AddContent(44, ingredient.Note);
            builder.CloseElement();
        }
        builder.OpenElement(45, "div");
        builder.AddAttribute(46, "style", "font-size: 1.4rem");
        builder.AddContent(47, "Nodig: ");
        builder.OpenElement(48, "strong");
        builder.AddContent(49, QuantityUnitInfo.Format(target, ingredient.Unit));
        builder.CloseElement();
        builder.CloseElement();
        builder.AddMarkupContent(50, "\n");
        builder.OpenComponent<AllergenList>(51);
        builder.AddAttribute(52, "Allergens", ingredient.Allergens);
        builder.CloseComponent();
        builder.CloseElement();
        builder.AddMarkupContent(53, "\n");

        builder.OpenElement(54, "div");
        builder.AddAttribute(55, "class", "stack");

        // Red for too much, plain with a green background when on target, and the unstable style
        // for every other result.
        var panelState = progress == WeighProgress.TooMuch ? "error"
            : progress == WeighProgress.OnTarget ? "" : "unstable";
        builder.OpenElement(56, "div");
        builder.AddAttribute(57, "class", "weight-panel " + panelState);
        builder.AddAttribute(58, "style", progress == WeighProgress.OnTarget ? "background: var(--green)" : "");
        builder.OpenElement(59, "div");
        builder.AddAttribute(60, "class", "value");
        builder.AddContent(61, WeightGrams);
        builder.AddMarkupContent(62, "<span class=\"unit\">g</span>");
        builder.CloseElement();
        builder.AddMarkupContent(63, "\n");
        builder.OpenElement(64, "div");
        builder.AddAttribute(65, "class", "status");
        builder.OpenElement(66, "span");
        // Any result other than OnTarget or TooMuch shows the grams still missing, for example
        // "Nog 40 g" at 160 of 200.
        if (progress == WeighProgress.OnTarget)
        {
            builder.AddMarkupContent(70, "<i class=\"fa fa-check-circle\"></i> Goed zo!");
        }
        else if (progress == WeighProgress.TooMuch)
        {
            builder.AddContent(71, WeightGrams - target);
            builder.AddContent(72, " g te veel");
        }
        else
        {
            builder.AddContent(67, "Nog ");
            builder.AddContent(68, target - WeightGrams);
            builder.AddContent(69, " g");
        }
        builder.CloseElement();
        builder.AddMarkupContent(73, "\n");
        builder.OpenElement(74, "span");
        builder.AddContent(75, "doel ");
        builder.AddContent(76, target);
        builder.AddMarkupContent(77, " g ± ");
        builder.AddContent(78, tolerance);
        builder.CloseElement();
        builder.CloseElement();
        builder.CloseElement();
        builder.AddMarkupContent(79, "\n");

        var barState = progress == WeighProgress.TooMuch ? "too-much"
            : progress == WeighProgress.OnTarget ? "on-target" : "";
        builder.OpenElement(80, "div");
        builder.AddAttribute(81, "class", "progress " + barState);
        builder.OpenElement(82, "div");
        builder.AddAttribute(83, "class", "target");
        builder.AddAttribute(84, "style", "left: " + Percent(target - tolerance, barMax) + "; width: " + Percent(2 * tolerance, barMax));
        builder.CloseElement();
        builder.AddMarkupContent(85, "\n");
        builder.OpenElement(86, "div");
        builder.AddAttribute(87, "class", "bar");
        // Negative readings after taring draw an empty bar rather than a negative width, and
        // Percent caps the width at 100%.
        builder.AddAttribute(88, "style", "width: " + Percent(Math.Max(0, WeightGrams), barMax));
        builder.CloseElement();
        builder.CloseElement();
        builder.AddMarkupContent(89, "\n");

        builder.OpenElement(90, "div");
        builder.AddAttribute(91, "class", "weight-buttons");
        builder.AddAttribute(92, "style", "margin: 0");
        builder.OpenElement(93, "button");
        builder.AddAttribute(94, "class", "btn");
        builder.AddAttribute(95, "onclick", EventCallback.Factory.Create(this, () => Scale.SetNull()));
        builder.AddContent(96, "Nul");
        builder.CloseElement();
        builder.AddMarkupContent(97, "\n");
        builder.OpenElement(98, "button");
        builder.AddAttribute(99, "class", "btn");
        builder.AddAttribute(100, "onclick", EventCallback.Factory.Create(this, () => Scale.SetTarra()));
        builder.AddContent(101, "Tarra");
        builder.CloseElement();
        builder.CloseElement();

        builder.CloseElement();
        builder.CloseElement();
    }

    private void RenderCount(RenderTreeBuilder builder, RunStep step)
    {
        var ingredient = step.Ingredient!;

        builder.OpenElement(102, "div");
        builder.AddAttribute(103, "class", "stack");
        builder.AddMarkupContent(104, "<div class=\"muted\">Toevoegen</div>\n");
        builder.OpenElement(105, "h1");
        builder.AddAttribute(106, "style", "font-size: 2.4rem");
        builder.AddContent(107, ingredient.Name);
        builder.CloseElement();
        // The amount line is shown only when the scaled quantity is positive.
        if (step.TargetGrams > 0)
        {
            builder.OpenElement(108, "div");
            builder.AddAttribute(109, "style", "font-size: 1.6rem");
            builder.OpenElement(110, "strong");
            builder.AddContent(111, QuantityUnitInfo.Format(step.TargetGrams, ingredient.Unit));
            builder.CloseElement();
            builder.CloseElement();
        }
        if (!string.IsNullOrWhiteSpace(ingredient.Note))
        {
            builder.OpenElement(112, "div");
            builder.AddAttribute(113, "class", "muted");
            builder.AddContent(114, ingredient.Note);
            builder.CloseElement();
        }
        builder.OpenComponent<AllergenList>(115);
        builder.AddAttribute(116, "Allergens", ingredient.Allergens);
        builder.CloseComponent();
        builder.CloseElement();
    }

    private void RenderInstruction(RenderTreeBuilder builder, RunStep step)
    {
        var instruction = step.Instruction!;

        builder.OpenElement(117, "div");
        builder.AddAttribute(118, "class", "stack");
        builder.AddMarkupContent(119, "<div class=\"muted\">Bereiding</div>\n");
        builder.OpenElement(120, "div");
        builder.AddAttribute(121, "style", "font-size: 1.8rem; line-height: 1.35; color: var(--dark)");
        builder.AddContent(122, instruction.Instruction);
        builder.CloseElement();

        // Only instructions with a timer value get a timer card.
        if (instruction.TimerMinutes is int minutes)
        {
            // Null means the timer has not been started; a started timer counts down to zero and
            // then stays at zero until it is stopped.
            var left = Remaining(_index);
            var finished = left == TimeSpan.Zero;

            builder.OpenElement(123, "div");
            builder.AddAttribute(124, "class", "card");
            builder.AddAttribute(125, "style", "display: flex; align-items: center; gap: 18px; "
                + (finished ? "border-color: var(--green); background: var(--green-soft)" : ""));
            builder.AddMarkupContent(126, "<i class=\"fa fa-stopwatch\" style=\"font-size: 2.4rem; color: var(--brown)\"></i>\n");
            builder.OpenElement(127, "div");
            builder.AddAttribute(128, "style", "font-size: 2.6rem; font-weight: 700; font-variant-numeric: tabular-nums; flex: 1");
            // An unstarted timer shows its full duration; 90 minutes shows as 1:30:00 and 5
            // minutes as 05:00, because hours are added only from one hour up.
            var time = left ?? TimeSpan.FromMinutes(minutes);
            builder.AddContent(129, time.ToString(time.TotalHours >= 1 ? @"h\:mm\:ss" : @"mm\:ss"));
            builder.CloseElement();

            if (left is null)
            {
                builder.OpenElement(130, "button");
                builder.AddAttribute(131, "class", "btn primary");
                builder.AddAttribute(132, "onclick", EventCallback.Factory.Create(this, () => StartTimer(_index, minutes)));
                builder.AddMarkupContent(133, "<i class=\"fa fa-play\"></i> Start timer");
                builder.CloseElement();
            }
            else if (finished)
            {
                builder.AddMarkupContent(134, "<strong style=\"color: var(--green)\">Tijd!</strong>\n");
                builder.OpenElement(135, "button");
                builder.AddAttribute(136, "class", "btn");
                // Removing the entry puts the card back into its unstarted state with a Start
                // button.
                builder.AddAttribute(137, "onclick", EventCallback.Factory.Create(this, () => _timers.Remove(_index)));
                builder.AddContent(138, "Stop");
                builder.CloseElement();
            }
            else
            {
                builder.OpenElement(139, "button");
                builder.AddAttribute(140, "class", "btn");
                builder.AddAttribute(141, "onclick", EventCallback.Factory.Create(this, () => _timers.Remove(_index)));
                builder.AddContent(142, "Stop");
                builder.CloseElement();
            }

            builder.CloseElement();
        }

        builder.CloseElement();
    }

    private void RenderFinish(RenderTreeBuilder builder)
    {
        builder.OpenElement(143, "div");
        builder.AddAttribute(144, "class", "stack");
        builder.AddMarkupContent(145, "<h1><i class=\"fa fa-circle-check\" style=\"color: var(--green)\"></i> Klaar!</h1>");

        if (_weighed.Count > 0)
        {
            builder.OpenElement(146, "div");
            builder.AddAttribute(147, "class", "card small");
            builder.AddMarkupContent(148, "<strong>Afgewogen</strong>");
            foreach (var (name, grams) in _weighed)
            {
                builder.OpenElement(149, "div");
                builder.AddContent(150, name);
                builder.AddContent(151, ": ");
                builder.AddContent(152, grams);
                builder.AddContent(153, " g");
                builder.CloseElement();
            }
            builder.CloseElement();
        }

        // The label button appears only when the recipe names a product and the store still finds
        // it; otherwise the page offers a way back to the start page.
        if (_recipe!.ProductId is int productId && Store.FindProduct(productId) is { } product)
        {
            builder.AddMarkupContent(154, "<p class=\"muted\">Weeg het eindproduct (per bak) en print het etiket.</p>\n");
            builder.OpenElement(155, "button");
            builder.AddAttribute(156, "class", "btn primary big");
            builder.AddAttribute(157, "onclick", EventCallback.Factory.Create(this,
                () => Navigation.NavigateTo($"etiket/{productId}?recept={RecipeId}")));
            builder.AddMarkupContent(158, "<i class=\"fa fa-tag\"></i> Etiket voor ");
            builder.AddContent(159, product.Name);
            builder.CloseElement();
        }
        else
        {
            builder.OpenElement(160, "button");
            builder.AddAttribute(161, "class", "btn primary big");
            builder.AddAttribute(162, "onclick", EventCallback.Factory.Create(this, () => Navigation.NavigateTo("")));
            builder.AddContent(163, "Terug naar start");
            builder.CloseElement();
        }

        builder.CloseElement();
    }

    /// <summary>
    /// Runs again whenever the route or query parameters change, so the step list always reflects
    /// the current recipe and factor.
    /// </summary>
    protected override void OnParametersSet()
    {
        // A missing recipe leaves the previous step list in place, and the render shows the
        // not-found message.
        _recipe = Store.FindRecipe(RecipeId);
        if (_recipe is null) return;

        _steps = [];
        // Opeenvolgend moment 0..n: eerst staan de ingrediënten klaar, dan hoort de instructie
        // van stap 1 erbij, enzovoorts. Moment n (na de laatste stap) is daarmee nooit leeg —
        // anders viel de laatste instructie weg.
        for (var moment = 0; moment <= _recipe.Steps.Count; moment++)
        {
            // Instruction k is placed at moment k, so ingredients with AfterStep k follow the k-th
            // instruction.
            if (moment > 0)
                _steps.Add(new RunStep(StepKind.Instruction, Instruction: _recipe.Steps[moment - 1]));

            // AfterStep is clamped into 0..Steps.Count, so negative values join moment 0 and
            // values past the end join the last moment. Each ingredient becomes a Weigh step only
            // when it is marked for weighing and its unit is weighable; otherwise it is a Count
            // step. Its quantity is scaled by Factor.
            var items = _recipe.Ingredients
                .Where(i => Math.Clamp(i.AfterStep, 0, _recipe.Steps.Count) == moment)
                .Select(i => new RunStep(
                    i.Weigh && QuantityUnitInfo.IsWeighable(i.Unit) ? StepKind.Weigh : StepKind.Count,
                    Ingredient: i,
                    TargetGrams: RecipeScaler.Scale(i.Quantity, i.Unit, Factor)))
                .ToList();
            // A Start step is inserted before a group only if that group has something to weigh.
            // Its Again flag is true from the second Start onward, so only the first one shows the
            // empty-bowl prompt with allergens.
            if (items.Any(s => s.Kind == StepKind.Weigh))
                _steps.Add(new RunStep(StepKind.Start, Again: _steps.Any(s => s.Kind == StepKind.Start)));
            _steps.AddRange(items);
        }

        // Steps for two instructions, A weighed after step 0 and B weighed after step 2 come out
        // as Start, A, Instruction 1, Instruction 2, Start (again), B, Finish.
        _steps.Add(new RunStep(StepKind.Finish));
    }

    protected override void OnInitialized()
    {
        base.OnInitialized();
        // The threading timer fires on a pool thread, so Tick is marshalled through InvokeAsync
        // onto the component's dispatcher before it touches state or renders.
        _ticker = new System.Threading.Timer(_ => InvokeAsync(Tick), null,
            TimeSpan.FromSeconds(1), TimeSpan.FromSeconds(1));
    }

    protected override void OnWeightChanged()
    {
        // Weight readings can arrive before any steps exist or while a non-weigh step is on
        // screen, and those readings are ignored here.
        if (_steps.Count > 0 && _steps[_index].Kind == StepKind.Weigh)
        {
            var onTarget = RecipeScaler.Progress(_steps[_index].TargetGrams, WeightGrams)
                == WeighProgress.OnTarget;
            // Beeps only when the reading moves from off-target to on-target, not on every reading
            // inside the band.
            if (onTarget && !_wasOnTarget) Minoza.Scale.Hardware.Beep.Success();
            _wasOnTarget = onTarget;
        }

        base.OnWeightChanged();
    }

    private void Next()
    {
        // Next is reachable only from non-Finish steps, and Finish is always last, so the _index +
        // 1 lookup below stays in range.
        var step = _steps[_index];
        if (step.Kind == StepKind.Weigh)
        {
            // Replaces any earlier entry with the same name, so going back and weighing again
            // keeps only the latest weight.
            _weighed.RemoveAll(w => w.Name == step.Ingredient!.Name);
            _weighed.Add((step.Ingredient!.Name, WeightGrams));
        }

        // Volgt er weer een ingrediënt, dan wordt automatisch op nul gezet (tarra).
        if (_steps[_index + 1].Kind == StepKind.Weigh) Scale.SetTarra();

        // Clearing the flag lets the next weigh step beep on its first hit even if the previous
        // step ended on target.
        _index = Math.Min(_index + 1, _steps.Count - 1);
        _wasOnTarget = false;
    }

    private void Previous()
    {
        // Stays at zero on the first step; recorded weights and running timers are kept.
        _index = Math.Max(0, _index - 1);
        _wasOnTarget = false;
    }

    private void StartTimer(int stepIndex, int minutes)
    {
        // Restarting overwrites the end time, and removing the index from _rang lets the restarted
        // timer beep again.
        _timers[stepIndex] = DateTime.Now.AddMinutes(minutes);
        _rang.Remove(stepIndex);
    }

    private TimeSpan? Remaining(int stepIndex)
    {
        if (!_timers.TryGetValue(stepIndex, out var end)) return null;
        var left = end - DateTime.Now;
        // An expired timer reports zero rather than a negative span, and the instruction card
        // treats zero as finished.
        return left > TimeSpan.Zero ? left : TimeSpan.Zero;
    }

    private void Tick()
    {
        foreach (var (stepIndex, end) in _timers)
        {
            // Skips timers still running and timers that already rang, because HashSet.Add returns
            // false for an index it already holds.
            if (end > DateTime.Now || !_rang.Add(stepIndex)) continue;
            _alarm = true;
            // Three error beeps 250 ms apart run on a background task, so the sleeps do not block
            // the dispatcher thread.
            _ = Task.Run(() =>
            {
                for (var i = 0; i < 3; i++)
                {
                    Minoza.Scale.Hardware.Beep.Error();
                    Thread.Sleep(250);
                }
            });
        }

        // Renders every second while any timer exists, which keeps the countdowns moving, and
        // renders nothing while there are none.
        if (_timers.Count > 0) StateHasChanged();
    }

    /// <summary>
    /// Converts a value into a CSS percentage clamped to 0–100 with at most two decimals; 195 of
    /// 250 gives "78%", and a non-positive max gives "0%".
    /// </summary>
    private static string Percent(decimal value, decimal max) =>
        (max <= 0 ? 0 : Math.Clamp(value / max * 100, 0, 100)).ToString("0.##", CultureInfo.InvariantCulture) + "%";

    public override void Dispose()
    {
        // Stops the once-per-second callbacks before the base class releases its own resources.
        _ticker?.Dispose();
        base.Dispose();
    }

    /// <summary>
    /// Start reads only Again; Weigh and Count read Ingredient and TargetGrams; Instruction reads
    /// Instruction; Finish reads none of them.
    /// </summary>
    private sealed record RunStep(
        StepKind Kind,
        RecipeIngredientDto? Ingredient = null,
        RecipeStepDto? Instruction = null,
        decimal TargetGrams = 0,
        bool Again = false);

    private enum StepKind { Start, Weigh, Count, Instruction, Finish }
}
