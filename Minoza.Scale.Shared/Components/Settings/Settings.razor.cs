/*
 * Renders the settings route behind a PIN. Until authorization holds, it shows a lock card and a
 * password keypad. A correct code renews the expiration in AuthorizationStateService and reads
 * IsAuthorized back; a wrong one beeps and shows an error hint. Once authorized, it shows a side
 * navigation built from Sections next to the component for the active section. Render-tree
 * sequence numbers are fixed per call site, and OpenScopedElement uses three numbers for every
 * element it opens.
 */
using Minoza.Scale.Data;
using Minoza.Scale.Shared.Components.ScaleSettings;
using Minoza.Scale.Shared.Components.Shared;
using Minoza.Scale.Shared.Infrastructure;
using MediatR;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;

namespace Minoza.Scale.Shared.Components.Settings;

/// <summary>
/// The settings screen: a PIN keypad first, then the settings behind a side navigation.
/// </summary>
[Route("/settings")]
public class Settings : ComponentBase
{
    /// <summary>
    /// Added as an attribute to every element opened through OpenScopedElement and to the raw
    /// markup, so the component's scoped CSS rules apply to them.
    /// </summary>
    private const string CssScope = "b-dxritmhi1i";

    private enum SettingsSectionKey
    {
        General,
        Scale,
        Printer,
        Software,
        TelsaFen,
        System
    }

    private record NavSection(SettingsSectionKey Key, string Title, string Icon);

    /// <summary>
    /// This order is the order of the nav items. Each Key needs a case in the switch below, or that
    /// section shows an empty content area.
    /// </summary>
    private static readonly NavSection[] Sections =
    {
        new(SettingsSectionKey.General, "Algemeen", "fa fa-sliders-h"),
        new(SettingsSectionKey.Scale, "Weegschaal", "fa fa-balance-scale"),
        new(SettingsSectionKey.Printer, "Printer", "fa fa-print"),
        new(SettingsSectionKey.Software, "Software", "fa fa-sync-alt"),
        new(SettingsSectionKey.TelsaFen, "TelsaFen", "fa fa-link"),
        new(SettingsSectionKey.System, "Systeem", "fa fa-desktop")
    };

    /// <summary>
    /// Defaults to General, the first enum value, so that section is shown right after unlocking.
    /// </summary>
    private SettingsSectionKey activeSection;
    private bool wrongPin;
    /// <summary>Setting SHOP_SETTINGS_PIN: the settings PIN, the code's 8022705 as default.</summary>
    private static int SettingsPin => int.TryParse(Environment.GetEnvironmentVariable("SHOP_SETTINGS_PIN"), out var pin) ? pin : 8022705;
    /// <summary>
    /// Copied from the shared service on initialization and after a correct PIN; it is not read
    /// again on later renders.
    /// </summary>
    public bool IsAuthorized { get; set; }

    [Inject]
    private AuthorizationStateService AuthorizeStateService { get; set; }

    [Inject]
    private IMediator Mediator { get; set; }

    protected override void OnInitialized()
    {
        // An already authorized session skips the keypad, and opening the page again extends the
        // expiration.
        IsAuthorized = AuthorizeStateService.IsAuthorized;
        if (IsAuthorized)
        {
            AuthorizeStateService.SetExpirationDate();
        }
    }

    private void Select(SettingsSectionKey section)
    {
        BeepService.KeyBeep();
        activeSection = section;
    }

    private void CheckAutorization(KeypadEventArgs args)
    {
        // The entered code is compared against the PIN setting. On a match the expiration is set
        // and authorization is read back from the service, not assumed.
        if (args.Code == SettingsPin)
        {
            AuthorizeStateService.SetExpirationDate();
            IsAuthorized = AuthorizeStateService.IsAuthorized;
            wrongPin = false;
            StateHasChanged();
            return;
        }

        BeepService.ErrorBeep();
        wrongPin = true;
        StateHasChanged();
    }

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        if (!IsAuthorized)
        {
            OpenScopedElement(builder, 0, "div", "settings-lock");
            OpenScopedElement(builder, 3, "div", "lock-card");
            OpenScopedElement(builder, 6, "div", "lock-header");
            builder.AddMarkupContent(9, $"<i class=\"fa fa-lock\" {CssScope}></i>");
            OpenScopedElement(builder, 10, "div", null);
            builder.AddMarkupContent(13, $"<div class=\"title\" {CssScope}>Instellingen</div>");
            // With wrongPin the class becomes "hint error"; otherwise it is "hint " with a
            // trailing space.
            OpenScopedElement(builder, 14, "div", "hint " + (wrongPin ? "error" : ""));
            builder.AddContent(17, wrongPin ? "Onjuiste pincode, probeer opnieuw" : "Voer de pincode in");
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();

            builder.OpenComponent<Keypad>(18);
            builder.AddAttribute(19, "OnSet", EventCallback.Factory.Create<KeypadEventArgs>(this, CheckAutorization));
            builder.AddAttribute(20, "IsPassword", true);
            builder.CloseComponent();

            // Closes lock-card and then settings-lock; the three inner divs were closed above.
            builder.CloseElement();
            builder.CloseElement();
            return;
        }

        OpenScopedElement(builder, 21, "div", "settings-page");
        OpenScopedElement(builder, 24, "nav", "settings-nav");
        foreach (var section in Sections)
        {
            // Every nav item reuses sequence numbers 27 to 37, because all of them come from this
            // one code location.
            builder.OpenComponent<TouchElement>(27);
            builder.AddAttribute(28, "Class", "nav-item " + (section.Key == activeSection ? "active" : ""));
            // section is the foreach variable, which is fresh on each pass, so each lambda
            // captures its own Key.
            builder.AddAttribute(29, "OnClick", EventCallback.Factory.Create(this, () => Select(section.Key)));
            builder.AddAttribute(30, "ChildContent", (RenderFragment)(item =>
            {
                OpenScopedElement(item, 31, "i", section.Icon);
                item.CloseElement();
                OpenScopedElement(item, 34, "span", null);
                item.AddContent(37, section.Title);
                item.CloseElement();
            }));
            builder.CloseComponent();
        }
        builder.CloseElement();

        OpenScopedElement(builder, 38, "div", "settings-content");
        switch (activeSection)
        {
            case SettingsSectionKey.General:
                builder.OpenComponent<General>(41);
                builder.CloseComponent();
                break;
            case SettingsSectionKey.Scale:
                builder.OpenComponent<LoadcellSettings>(42);
                builder.CloseComponent();
                break;
            case SettingsSectionKey.Printer:
                builder.OpenComponent<LabelPrinterSettings>(43);
                builder.CloseComponent();
                break;
            case SettingsSectionKey.Software:
                builder.OpenComponent<SoftwareUpdate>(44);
                builder.CloseComponent();
                break;
            case SettingsSectionKey.TelsaFen:
                builder.OpenComponent<TelsaFenPairing>(45);
                builder.CloseComponent();
                break;
            case SettingsSectionKey.System:
                builder.OpenComponent<SystemInfo>(46);
                builder.CloseComponent();
                break;
        }
        builder.CloseElement();
        builder.CloseElement();
    }

    /// <summary>
    /// Uses sequence for the element, sequence + 1 for the class and sequence + 2 for the scope
    /// attribute, so callers step their numbers by three. A null class leaves sequence + 1 unused.
    /// </summary>
    private static void OpenScopedElement(RenderTreeBuilder builder, int sequence, string element, string? cssClass)
    {
        builder.OpenElement(sequence, element);
        if (cssClass != null)
        {
            builder.AddAttribute(sequence + 1, "class", cssClass);
        }
        builder.AddAttribute(sequence + 2, CssScope);
    }
}
