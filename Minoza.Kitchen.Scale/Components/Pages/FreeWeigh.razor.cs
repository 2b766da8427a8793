/*
 * A free-weighing page that renders the live reading from the LiveComponent base. It shows
 * load-cell status, any tare, and an optional target weight with a tolerance band on a progress
 * bar. The target is held in a static field, so every instance of this page in the process shares
 * it. When a reading first lands on target, a success beep plays. Zero and tare buttons go
 * straight to the scale, and the target is entered through a Keypad overlay shown while
 * `_showKeypad` is true.
 */
using Minoza.Kitchen.Core;
using Minoza.Kitchen.Scale.Components.Shared;
using Minoza.Scale.Hardware;
using Minoza.Scale.Hardware.Loadcell;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;

namespace Minoza.Kitchen.Scale.Components.Pages;

// A plain scale: weigh anything, no printing. The last target is remembered so stepping
// away and back doesn't start over.
[Route("/wegen")]
public class FreeWeigh : LiveComponent
{
    private static int? _target;
    private bool _showKeypad;
    /// <summary>
    /// Holds whether the previous reading was on target, so the beep fires only on the step into
    /// the target zone.
    /// </summary>
    private bool _wasOnTarget;

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.AddMarkupContent(0, "<div class=\"page-title\"><h1>Vrij wegen</h1></div>\r\n\r\n");
        builder.OpenElement(1, "div");
        builder.AddAttribute(2, "class", "free-weight " + PanelClass);
        builder.OpenElement(3, "div");
        builder.AddAttribute(4, "class", "value");
        builder.AddContent(5, FormatWeight(WeightGrams));
        builder.CloseElement();
        builder.AddMarkupContent(6, "\r\n    ");
        builder.OpenElement(7, "div");
        builder.AddAttribute(8, "class", "status");
        builder.OpenElement(9, "span");
        switch (Weight.LoadcellStatus)
        {
            case LoadcellStatus.Stable:
                builder.AddMarkupContent(10, "<i class=\"fa fa-check-circle\"></i> Stabiel");
                break;
            case LoadcellStatus.Unstable:
                builder.AddMarkupContent(11, "<i class=\"fa fa-wave-square\"></i> Niet stabiel");
                break;
            case LoadcellStatus.Overloaded:
                builder.AddMarkupContent(12, "<i class=\"fa fa-triangle-exclamation\"></i> Te zwaar");
                break;
            // Covers Underloaded and any other status that isn't listed.
            default:
                builder.AddMarkupContent(13, "<i class=\"fa fa-triangle-exclamation\"></i> Onder nul, druk op Nul");
                break;
        }
        builder.CloseElement();
        if (_target is int target)
        {
            builder.OpenElement(14, "span");
            builder.AddAttribute(15, "class", "target-text");
            // Example with a 500 g target: a reading of 320 shows "Nog 180 g", and 530 shows "30 g
            // te veel".
            switch (Progress)
            {
                case WeighProgress.OnTarget:
                    builder.AddMarkupContent(18, "<i class=\"fa fa-check-circle\"></i> Goed zo!");
                    break;
                case WeighProgress.TooMuch:
                    builder.AddContent(19, FormatWeight(WeightGrams - target));
                    builder.AddContent(20, " te veel");
                    break;
                default:
                    builder.AddContent(16, "Nog ");
                    builder.AddContent(17, FormatWeight(target - WeightGrams));
                    break;
            }
            builder.CloseElement();
        }
        if (Weight.Tarra > 0)
        {
            builder.OpenElement(21, "span");
            builder.AddContent(22, "Tarra ");
            // Tarra is multiplied by 1000 and rounded to whole grams for FormatWeight, so 0.25
            // shows as "250 g".
            builder.AddContent(23, FormatWeight((int)Math.Round(Weight.Tarra * 1000)));
            builder.CloseElement();
        }
        builder.CloseElement();
        builder.CloseElement();

        if (_target is int goal)
        {
            // The bar's full width is 125% of the goal. For a goal of 400, max is 500, so a
            // reading of 250 fills 50%, and anything at 500 or above is clamped to 100%. The
            // target zone is drawn from goal minus tolerance, two tolerances wide.
            var tolerance = RecipeScaler.ToleranceGrams(goal);
            var max = goal * 1.25m;
            builder.OpenElement(24, "div");
            builder.AddAttribute(25, "class", "progress free-progress " + ProgressClass);
            builder.OpenElement(26, "div");
            builder.AddAttribute(27, "class", "target");
            builder.AddAttribute(28, "style", "left: " + Percent(goal - tolerance, max) + "; width: " + Percent(2 * tolerance, max));
            builder.CloseElement();
            builder.AddMarkupContent(29, "\r\n        ");
            builder.OpenElement(30, "div");
            builder.AddAttribute(31, "class", "bar");
            // Negative readings are floored at 0, so an underloaded scale shows an empty bar
            // instead of a negative width.
            builder.AddAttribute(32, "style", "width: " + Percent(Math.Max(0, WeightGrams), max));
            builder.CloseElement();
            builder.CloseElement();
        }

        builder.OpenElement(33, "div");
        builder.AddAttribute(34, "class", "free-buttons");
        builder.OpenElement(35, "button");
        builder.AddAttribute(36, "class", "btn");
        builder.AddAttribute(37, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => Scale.SetNull()));
        builder.AddMarkupContent(38, "<i class=\"fa fa-arrow-down-1-9\"></i> Nul");
        builder.CloseElement();
        builder.AddMarkupContent(39, "\r\n    ");
        builder.OpenElement(40, "button");
        builder.AddAttribute(41, "class", "btn");
        builder.AddAttribute(42, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => Scale.SetTarra()));
        builder.AddMarkupContent(43, "<i class=\"fa fa-box-open\"></i> Tarra");
        builder.CloseElement();
        if (_target is int current)
        {
            builder.OpenElement(44, "button");
            builder.AddAttribute(45, "class", "btn");
            builder.AddAttribute(46, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => { _showKeypad = true; }));
            builder.AddMarkupContent(47, "<i class=\"fa fa-bullseye\"></i> Doel ");
            builder.AddContent(48, FormatWeight(current));
            builder.CloseElement();
            builder.AddMarkupContent(49, "\r\n        ");
            builder.OpenElement(50, "button");
            builder.AddAttribute(51, "class", "btn");
            builder.AddAttribute(52, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, ClearTarget));
            builder.AddMarkupContent(53, "<i class=\"fa fa-xmark\"></i> Geen doel");
            builder.CloseElement();
        }
        else
        {
            builder.OpenElement(54, "button");
            builder.AddAttribute(55, "class", "btn");
            builder.AddAttribute(56, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => { _showKeypad = true; }));
            builder.AddMarkupContent(57, "<i class=\"fa fa-bullseye\"></i> Doelgewicht");
            builder.CloseElement();
        }
        builder.CloseElement();

        if (_showKeypad)
        {
            builder.OpenComponent<Keypad>(58);
            builder.AddAttribute(59, "Title", "Doelgewicht");
            builder.AddAttribute(60, "Unit", "g");
            // Opens the keypad prefilled with the current target, or empty when there is none.
            builder.AddAttribute(61, "Initial", (decimal?)_target);
            builder.AddAttribute(62, "OnConfirm", EventCallback.Factory.Create<decimal>(this, SetTarget));
            builder.AddAttribute(63, "OnCancel", EventCallback.Factory.Create(this, () => { _showKeypad = false; }));
            builder.CloseComponent();
        }
    }

    /// <summary>
    /// With no target, Progress is computed against 0. Callers only act on it when `_target` is
    /// set.
    /// </summary>
    private WeighProgress Progress => RecipeScaler.Progress(_target ?? 0, WeightGrams);

    /// <summary>
    /// Order of the arms decides the look. Overload or underload wins, then being on or over
    /// target, and only then instability. So an unstable reading that sits on target shows
    /// "on-target".
    /// </summary>
    private string PanelClass => Weight.LoadcellStatus switch
    {
        LoadcellStatus.Overloaded or LoadcellStatus.Underloaded => "error",
        _ when _target is not null && Progress == WeighProgress.OnTarget => "on-target",
        _ when _target is not null && Progress == WeighProgress.TooMuch => "error",
        LoadcellStatus.Unstable => "unstable",
        _ => ""
    };

    private string ProgressClass => Progress switch
    {
        WeighProgress.OnTarget => "on-target",
        WeighProgress.TooMuch => "too-much",
        _ => ""
    };

    /// <summary>
    /// Beeps once per entry into the target zone. Staying on target keeps `_wasOnTarget` true, so
    /// no repeat beep until the reading leaves and comes back.
    /// </summary>
    protected override void OnWeightChanged()
    {
        var onTarget = _target is not null && Progress == WeighProgress.OnTarget;
        if (onTarget && !_wasOnTarget)
            Beep.Success();
        _wasOnTarget = onTarget;
        base.OnWeightChanged();
    }

    private void SetTarget(decimal grams)
    {
        // A value of 0 or less clears the target. Decimal Math.Round rounds halves to even, so
        // 250.6 becomes 251 and 250.5 becomes 250. Resetting `_wasOnTarget` makes a target that is
        // already met beep on the next reading.
        _target = grams > 0 ? (int)Math.Round(grams) : null;
        _wasOnTarget = false;
        _showKeypad = false;
    }

    /// <summary>
    /// `_wasOnTarget` is left as is. The next OnWeightChanged recomputes it as false because there
    /// is no target.
    /// </summary>
    private void ClearTarget() => _target = null;

    /// <summary>
    /// Example: 850 shows "850 g", while 1250 shows "1.250 kg" using the current culture's decimal
    /// separator. -1500 shows "-1.500 kg".
    /// </summary>
    private static string FormatWeight(int grams) => Math.Abs(grams) < 1000
        ? $"{grams} g"
        : (grams / 1000m).ToString("0.000", System.Globalization.CultureInfo.CurrentCulture) + " kg";

    /// <summary>
    /// Invariant culture keeps a dot as the separator, as CSS needs. Example: 125 of 500 gives
    /// "25%". A max of 0 or less gives "0%".
    /// </summary>
    private static string Percent(decimal value, decimal max) =>
        (max <= 0 ? 0 : Math.Clamp(value / max * 100, 0, 100)).ToString("0.##", System.Globalization.CultureInfo.InvariantCulture) + "%";
}
