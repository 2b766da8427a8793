/*
 * Books a slaughtered animal into stock by hand, using a touch form whose choices come from a
 * MediatR options query. Chips, a date selector, a keypad and a modal keyboard all write straight
 * into one shared ManualAnimal, and the render tree is rebuilt from that object plus a few overlay
 * flags. A weight service raises change events that refresh the cold-weight panel; the
 * subscription made at init is removed in Dispose. Saving rereads the scale, sends the animal
 * through MediatR and navigates to the primary stock page of the returned batch.
 */
using Minoza.Scale.Hardware.Loadcell;
using Blazored.Modal;
using Blazored.Modal.Services;
using MediatR;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Slagerij.Core.Data.Models;
using Minoza.Scale.Shared.Components.Shared;
using Minoza.Scale.Shared.Components.Shared.Keyboard;
using System.Globalization;

namespace Minoza.Scale.Shared.Components.Butcher.Stock.Clearance.Manual
{
    [Layout(typeof(Minoza.Scale.Shared.Components.Layout.StockLayout))]
    [Route("/butcher/stock/clearance/manual")]
    public class ManualClearance : ComponentBase, IDisposable
    {
        /// <summary>
        /// This value is added as an attribute to every element the component renders, so its
        /// isolated stylesheet matches them; the literal markup strings carry the same attribute
        /// inline.
        /// </summary>
        private const string CssScope = "b-6feohd1x17";

        [CascadingParameter] public IModalService Modal { get; set; }
        [Inject] private NavigationManager NavManager { get; set; }
        [Inject] private AlertService AlertService { get; set; }
        [Inject] private WeightFactory WeightFactory { get; set; }
        [Inject] private IMediator Mediator { get; set; }

        /// <summary>
        /// This stays null until the options query returns. BuildRenderTree shows only the loader
        /// while it is null, so every other render path can dereference it.
        /// </summary>
        private ManualAnimalOptions _options;
        /// <summary>
        /// This is the single record that every input edits in place and that SaveAsync sends. It
        /// is never replaced, so choices survive re-renders.
        /// </summary>
        private readonly ManualAnimal _animal = new ManualAnimal();
        private WeightService _weightService;
        /// <summary>
        /// Holds the latest scale reading, used only by the side panel; SaveAsync reads the scale
        /// again rather than relying on it.
        /// </summary>
        private WeightData _weight = new WeightData();

        /// <summary>
        /// Once set, the farmer list stays fully expanded for the rest of this page's life.
        /// </summary>
        private bool _showAllFarmers;
        /// <summary>
        /// Set by the date field's button and cleared in DateChosen; it controls whether the date
        /// overlay is rendered.
        /// </summary>
        private bool _chooseDate;
        /// <summary>
        /// Set by the sequence-number button and cleared by the keypad callback or a tap on its
        /// backdrop.
        /// </summary>
        private bool _enterNumber;
        private bool _saving;
        /// <summary>
        /// Type, farmer and sequence number are required; breed, life number and warm weight may
        /// stay empty. This value gates the save button.
        /// </summary>
        private bool IsComplete =>
            _animal.AnimalTypeId > 0 && _animal.FarmerId > 0 && _animal.Number > 0;

        protected override async Task OnInitializedAsync()
        {
            _weightService = WeightFactory.GetWeightService();
            // The handler is subscribed before the first read, so a change arriving after that
            // read is still picked up, because the handler rereads the service itself.
            _weightService.OnChange += OnWeightChanged;
            _weight = _weightService.GetSerialValue();

            // This query is awaited after the subscription, so if it fails the subscription still
            // exists and Dispose removes it. The default type is the first one whose name contains
            // the text regardless of case; with no match it stays 0, which keeps IsComplete false
            // until a chip is tapped.
            _options = await Mediator.Send(new GetManualAnimalOptionsRequest());
            // default to beef when present
            _animal.AnimalTypeId = _options.AnimalTypes
                .FirstOrDefault(i => i.Naam != null && i.Naam.Contains("rund", StringComparison.OrdinalIgnoreCase))?.Id ?? 0;
        }

        private void DateChosen(EventArgsDateInputSelector args)
        {
            _chooseDate = false;
            // A null args or a null date keeps the previous date; the overlay closes either way.
            if (args?.SelectedDateTime is { } chosen) _animal.SlaughterDate = chosen;
        }

        private void NumberEntered(KeypadEventArgs args)
        {
            _enterNumber = false;
            // The keypad code is taken as is. A value of 0 or less makes the field show "Invullen"
            // and keeps IsComplete false.
            _animal.Number = args.Code;
        }

        private async Task EditLifeNumberAsync()
        {
            var result = await EditTextAsync(_animal.LifeNumber, "Levensnummer");
            // Cancel keeps the old value. Otherwise the text is stored trimmed and upper-cased, so
            // confirming an empty entry clears the life number.
            if (result is not null) _animal.LifeNumber = result.ToUpperInvariant();
        }

        private async Task EditWarmWeightAsync()
        {
            // Prefill example: 82500 grams shows as "82.5", while 0 opens an empty field.
            var current = _animal.WarmWeightGrams > 0
                ? (_animal.WarmWeightGrams / 1000m).ToString("0.0")
                : string.Empty;

            var result = await EditTextAsync(current, "Warm gewicht in kg");
            if (result is null) return;

            // Every comma becomes a decimal point before invariant parsing. For example, "82,5"
            // gives 82.5 kg, stored as 82500 grams, and "1,234" becomes 1.234 kg. Negative,
            // unparsable or empty input beeps and warns, and the stored weight is left unchanged.
            if (decimal.TryParse(result.Replace(',', '.'), NumberStyles.Number,
                    CultureInfo.InvariantCulture, out var kg) && kg >= 0)
            {
                _animal.WarmWeightGrams = kg * 1000m;
            }
            else
            {
                BeepService.ErrorBeep();
                AlertService.ShowToast(result + " is geen gewicht", ToastLevel.Warning);
            }
        }

        private async Task<string> EditTextAsync(string value, string title)
        {
            BeepService.KeyBeep();
            var parameters = new ModalParameters();
            parameters.Add("StringValue", value);
            parameters.Add("Title", title);
            parameters.Add("AutoCapitalize", false);
            var options = new ModalOptions { DisableBackgroundCancel = true, HideHeader = true, Class = "search-modal", Position = ModalPosition.Middle };
            // Opens InputKeyboard without a header title; background clicks cannot cancel it, so
            // it ends only through its own confirm or cancel.
            var result = await Modal.Show<InputKeyboard>(null, parameters: parameters, options: options).Result;
            // Null means the dialog was cancelled or returned data that is not a string, and
            // callers treat both as no change; any other result comes back with surrounding
            // whitespace removed.
            return result.Cancelled ? null : (result.Data as string)?.Trim();
        }

        private async Task SaveAsync()
        {
            // Takes a fresh reading instead of _weight, which is only the last value shown on the
            // panel.
            var weight = _weightService.GetSerialValue();
            // Only a positive, unstable load blocks saving. An empty or negative scale passes and
            // is stored as zero cold weight, for example NettWeight -150 gives ColdWeightGrams 0,
            // leaving the warm weight as the only weight.
            if (weight.NettWeight > 0 && weight.LoadcellStatus != LoadcellStatus.Stable)
            {
                BeepService.ErrorBeep();
                AlertService.ShowToast("Wacht tot het gewicht stabiel is", ToastLevel.Warning);
                return;
            }

            // Disables the button and shows the spinner while the request is awaited, so a second
            // tap cannot send another save.
            _saving = true;
            try
            {
                _animal.ColdWeightGrams = Math.Max(0, weight.NettWeight);
                var result = await Mediator.Send(new SaveManualAnimalRequest(_animal));
                AlertService.ShowToast($"Dier {result.Nummer} ingeklaard", ToastLevel.Success);
                // Leaves this page for the primary stock page of the returned batch, passing the
                // new animal's id and number in the query string.
                NavManager.NavigateTo($"/butcher/stock/primair/{result.Batch.Id}?dier={result.Id}&nr={result.Nummer}", false, false);
            }
            catch (Exception ex)
            {
                BeepService.ErrorBeep();
                AlertService.ShowToast("Inklaren mislukt: " + ex.Message, ToastLevel.Error);
            }
            finally
            {
                // Reset on both paths, so the button is enabled again after an error.
                _saving = false;
            }
        }

        /// <summary>
        /// The event may fire off the render thread; InvokeAsync moves the reread and the re-render
        /// onto the component's dispatcher.
        /// </summary>
        private void OnWeightChanged() => InvokeAsync(() =>
        {
            _weight = _weightService.GetSerialValue();
            StateHasChanged();
        });

        public void Dispose()
        {
            // The service is null when OnInitializedAsync never ran; unsubscribing stops its event
            // from calling into a disposed component.
            if (_weightService != null) _weightService.OnChange -= OnWeightChanged;
        }

        /// <summary>
        /// The render tree is built by hand. Each sequence number is fixed to a source position so
        /// the diff can match elements, and elements inside loops reuse the same numbers on each
        /// pass.
        /// </summary>
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            if (_options == null)
            {
                builder.OpenComponent<ScaleLoader>(0);
                builder.CloseComponent();
                return;
            }

            builder.OpenElement(1, "div");
            builder.AddAttribute(2, "class", "manual-clearance");
            builder.AddAttribute(3, CssScope);

            builder.OpenElement(4, "div");
            builder.AddAttribute(5, "class", "form");
            builder.AddAttribute(6, CssScope);

            // animal type
            builder.OpenElement(7, "div");
            builder.AddAttribute(8, "class", "field wide");
            builder.AddAttribute(9, CssScope);
            builder.AddMarkupContent(10, "<label b-6feohd1x17>Diersoort</label>\r\n                ");
            builder.OpenElement(11, "div");
            builder.AddAttribute(12, "class", "chips");
            builder.AddAttribute(13, CssScope);
            // foreach gives each iteration its own variable, so each chip's lambda sets its own
            // id; the matching chip gets the extra "selected" class.
            foreach (var type in _options.AnimalTypes)
            {
                builder.OpenElement(14, "button");
                builder.AddAttribute(15, "class", "chip " + (_animal.AnimalTypeId == type.Id ? "selected" : ""));
                builder.AddAttribute(16, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => { _animal.AnimalTypeId = type.Id; }));
                builder.AddAttribute(17, CssScope);
                builder.AddContent(18, type.Naam);
                builder.CloseElement();
            }
            builder.CloseElement();
            builder.CloseElement();
            builder.AddMarkupContent(19, "\r\n\r\n            ");

            // farmer
            builder.OpenElement(20, "div");
            builder.AddAttribute(21, "class", "field wide");
            builder.AddAttribute(22, CssScope);
            builder.AddMarkupContent(23, "<label b-6feohd1x17>Boer</label>\r\n                ");
            builder.OpenElement(24, "div");
            builder.AddAttribute(25, "class", "chips farmers");
            builder.AddAttribute(26, CssScope);
            // Example: with 12 farmers, 8 chips and a more button are shown; after tapping it, all
            // 12 appear.
            foreach (var farmer in _options.Farmers.Take(_showAllFarmers ? int.MaxValue : 8))
            {
                builder.OpenElement(27, "button");
                builder.AddAttribute(28, "class", "chip " + (_animal.FarmerId == farmer.Id ? "selected" : ""));
                builder.AddAttribute(29, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => { _animal.FarmerId = farmer.Id; }));
                builder.AddAttribute(30, CssScope);
                builder.AddContent(31, farmer.Naam);
                builder.CloseElement();
            }
            // The more button appears only when something is actually hidden.
            if (!_showAllFarmers && _options.Farmers.Count > 8)
            {
                builder.OpenElement(32, "button");
                builder.AddAttribute(33, "class", "chip more");
                builder.AddAttribute(34, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => { _showAllFarmers = true; }));
                builder.AddAttribute(35, CssScope);
                builder.AddMarkupContent(36, "Meer…");
                builder.CloseElement();
            }
            builder.CloseElement();
            builder.CloseElement();
            builder.AddMarkupContent(37, "\r\n\r\n            ");

            // breed
            builder.OpenElement(38, "div");
            builder.AddAttribute(39, "class", "field wide");
            builder.AddAttribute(40, CssScope);
            builder.AddMarkupContent(41, "<label b-6feohd1x17>Ras</label>\r\n                ");
            builder.OpenElement(42, "div");
            builder.AddAttribute(43, "class", "chips");
            builder.AddAttribute(44, CssScope);
            // Breed does not count toward IsComplete, so this row may be left unselected.
            foreach (var breed in _options.Breeds)
            {
                builder.OpenElement(45, "button");
                builder.AddAttribute(46, "class", "chip " + (_animal.BreedId == breed.Id ? "selected" : ""));
                builder.AddAttribute(47, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => { _animal.BreedId = breed.Id; }));
                builder.AddAttribute(48, CssScope);
                builder.AddContent(49, breed.Naam);
                builder.CloseElement();
            }
            builder.CloseElement();
            builder.CloseElement();
            builder.AddMarkupContent(50, "\r\n\r\n            ");

            // slaughter date
            builder.OpenElement(51, "div");
            builder.AddAttribute(52, "class", "field");
            builder.AddAttribute(53, CssScope);
            builder.AddMarkupContent(54, "<label b-6feohd1x17>Slachtdatum</label>\r\n                ");
            builder.OpenElement(55, "button");
            builder.AddAttribute(56, "class", "value");
            builder.AddAttribute(57, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => { _chooseDate = true; }));
            builder.AddAttribute(58, CssScope);
            builder.AddContent(59, _animal.SlaughterDate.ToString("dd-MM-yyyy"));
            builder.CloseElement();
            builder.CloseElement();
            builder.AddMarkupContent(60, "\r\n\r\n            ");

            // sequence number
            builder.OpenElement(61, "div");
            builder.AddAttribute(62, "class", "field");
            builder.AddAttribute(63, CssScope);
            builder.AddMarkupContent(64, "<label b-6feohd1x17>Volgnummer</label>\r\n                ");
            builder.OpenElement(65, "button");
            builder.AddAttribute(66, "class", "value");
            builder.AddAttribute(67, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => { _enterNumber = true; }));
            builder.AddAttribute(68, CssScope);
            builder.AddContent(69, _animal.Number <= 0 ? "Invullen" : _animal.Number.ToString());
            builder.CloseElement();
            builder.CloseElement();
            builder.AddMarkupContent(70, "\r\n\r\n            ");

            // life number
            builder.OpenElement(71, "div");
            builder.AddAttribute(72, "class", "field");
            builder.AddAttribute(73, CssScope);
            builder.AddMarkupContent(74, "<label b-6feohd1x17>Levensnummer</label>\r\n                ");
            builder.OpenElement(75, "button");
            builder.AddAttribute(76, "class", "value");
            builder.AddAttribute(77, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, EditLifeNumberAsync));
            builder.AddAttribute(78, CssScope);
            builder.AddContent(79, string.IsNullOrEmpty(_animal.LifeNumber) ? "Invullen" : _animal.LifeNumber);
            builder.CloseElement();
            builder.CloseElement();
            builder.AddMarkupContent(80, "\r\n\r\n            ");

            // warm weight
            builder.OpenElement(81, "div");
            builder.AddAttribute(82, "class", "field");
            builder.AddAttribute(83, CssScope);
            builder.AddMarkupContent(84, "<label b-6feohd1x17>Warm gewicht (kg)</label>\r\n                ");
            builder.OpenElement(85, "button");
            builder.AddAttribute(86, "class", "value");
            builder.AddAttribute(87, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, EditWarmWeightAsync));
            builder.AddAttribute(88, CssScope);
            // Uses the same one-decimal kg format as the prefill in EditWarmWeightAsync.
            builder.AddContent(89, _animal.WarmWeightGrams > 0 ? (_animal.WarmWeightGrams / 1000m).ToString("0.0") : "Invullen");
            builder.CloseElement();
            builder.CloseElement();

            builder.CloseElement();
            builder.AddMarkupContent(90, "\r\n\r\n        ");

            // side panel with the scale reading
            var stable = _weight.LoadcellStatus == LoadcellStatus.Stable;
            builder.OpenElement(91, "div");
            builder.AddAttribute(92, "class", "side");
            builder.AddAttribute(93, CssScope);
            builder.OpenElement(94, "div");
            builder.AddAttribute(95, "class", "weight-card " + (stable ? "stable" : "unstable"));
            builder.AddAttribute(96, CssScope);
            builder.OpenElement(97, "span");
            builder.AddAttribute(98, "class", "state");
            builder.AddAttribute(99, CssScope);
            builder.AddMarkupContent(100, "Koud gewicht · ");
            builder.AddContent(101, stable ? "stabiel" : "niet stabiel");
            builder.CloseElement();
            builder.AddMarkupContent(102, "\r\n                ");
            builder.OpenElement(103, "span");
            builder.AddAttribute(104, "class", "value");
            builder.AddAttribute(105, CssScope);
            // Grams are divided by 1000 and shown with two decimals, for example 82540 shows as
            // 82.54.
            builder.AddContent(106, (_weight.NettWeight / 1000m).ToString("f2"));
            builder.AddMarkupContent(107, "<small b-6feohd1x17> kg</small>");
            builder.CloseElement();
            builder.CloseElement();
            builder.AddMarkupContent(108, "\r\n            ");
            builder.AddMarkupContent(109, "<div class=\"hint\" b-6feohd1x17>\r\n                Hang het karkas aan de weegschaal. Staat het niet op de weegschaal, dan wordt alleen het warm gewicht bewaard.\r\n            </div>\r\n            ");
            builder.OpenElement(110, "button");
            builder.AddAttribute(111, "class", "touch-btn gold block save");
            // Disabled until the required fields are set, and while a save is in progress.
            builder.AddAttribute(112, "disabled", !IsComplete || _saving);
            builder.AddAttribute(113, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, SaveAsync));
            builder.AddAttribute(114, CssScope);
            builder.OpenElement(115, "i");
            builder.AddAttribute(116, "class", "fa " + (_saving ? "fa-spinner fa-spin" : "fa-check"));
            builder.AddAttribute(117, CssScope);
            builder.CloseElement();
            builder.AddMarkupContent(118, "\r\n                ");
            builder.AddMarkupContent(119, "<span b-6feohd1x17>Inklaren</span>");
            builder.CloseElement();
            builder.CloseElement();

            builder.CloseElement();

            // The date backdrop has no click handler, so this dialog closes only through the
            // selector's OnSet.
            if (_chooseDate)
            {
                builder.AddMarkupContent(120, "<div class=\"overlay-backdrop\" b-6feohd1x17></div>\r\n        ");
                builder.OpenElement(121, "div");
                builder.AddAttribute(122, "class", "overlay-dialog");
                builder.AddAttribute(123, CssScope);
                builder.OpenComponent<DateInputSelector>(124);
                builder.AddAttribute(125, "InitialDate", _animal.SlaughterDate);
                builder.AddAttribute(126, "OnSet", EventCallback.Factory.Create<EventArgsDateInputSelector>(this, DateChosen));
                builder.CloseComponent();
                builder.CloseElement();
            }

            if (_enterNumber)
            {
                builder.OpenElement(127, "div");
                builder.AddAttribute(128, "class", "overlay-backdrop");
                // Tapping the keypad backdrop closes it without changing the number.
                builder.AddAttribute(129, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => { _enterNumber = false; }));
                builder.AddAttribute(130, CssScope);
                builder.CloseElement();
                builder.AddMarkupContent(131, "\r\n        ");
                builder.OpenElement(132, "div");
                builder.AddAttribute(133, "class", "overlay-dialog keypad");
                builder.AddAttribute(134, CssScope);
                builder.OpenComponent<Keypad>(135);
                builder.AddAttribute(136, "OnSet", EventCallback.Factory.Create<KeypadEventArgs>(this, NumberEntered));
                builder.CloseComponent();
                builder.CloseElement();
            }
        }
    }
}
