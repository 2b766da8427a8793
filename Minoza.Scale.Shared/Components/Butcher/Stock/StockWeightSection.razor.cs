/*
 * Renders the live weighing strip for the butcher stock screen: a tare button and a weight button
 * whose label, colour class and digits follow the loadcell status. On initialisation it takes a
 * weight service from the injected factory and subscribes to its change event; Dispose removes
 * that subscription. Each change is dispatched onto the renderer, where GetValue reads the current
 * serial reading into WeightData and requests a re-render. Clicking the tare button sets the tare
 * and clicking the weight button zeroes the scale, and each click also calls BeepService.KeyBeep.
 */
using Minoza.Scale.Hardware.Loadcell;
using Minoza.Scale.Data;
using Minoza.Scale.Shared.Components.Shared;
using MediatR;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Slagerij.Core.Data.Models;

namespace Minoza.Scale.Shared.Components.Butcher.Stock
{
    public class StockWeightSection : ComponentBase, IDisposable
    {
        [Inject]
        WeightFactory WeightFactory { get; set; } = null!;
        [Inject]
        IMediator Mediator { get; set; } = null!;
        [Parameter]
        public Slagerij.Core.Data.Models.Product? SelectedProduct { get; set; }

        Voorraad SelectedStock { get; set; } = new Voorraad();

        private List<Voorraad> VoorraadRegels { get; set; } = new List<Voorraad>();

        private WeightService WeightService { get; set; } = null!;
        public WeightData WeightData { get; set; } = new WeightData();
        public decimal Price { get; set; }
        public decimal TotalPrice { get; set; }
        PrinterStatusAlert PrinterAlert { get; set; } = new PrinterStatusAlert();

        DeviceSettings ScaleSettings { get; set; } = new DeviceSettings();

        protected override void OnInitialized()
        {
            // The service must be obtained here, before the subscription on the next line, because
            // Dispose and both click handlers dereference it.
            WeightService = WeightFactory.GetWeightService();
            WeightService.OnChange += OnWeightChanged;
        }

        public async Task GetValue()
        {
            // The whole WeightData object is replaced rather than mutated, so the markup always
            // shows one consistent reading of weight, tare and status.
            WeightData = WeightService.GetSerialValue();

            await InvokeAsync(() =>
            {
                StateHasChanged();
            });
        }

        /// <summary>
        /// Event handlers must return void, so this handler awaits InvokeAsync to move the work
        /// onto the component's dispatcher instead of touching render state from the service's
        /// thread.
        /// </summary>
        async void OnWeightChanged()
        {
            await InvokeAsync(GetValue);
        }

        public void Dispose()
        {
            // Without unsubscribing, the service would keep a reference to this component and keep
            // triggering renders after it leaves the page.
            WeightService.OnChange -= OnWeightChanged;
        }

        protected override async Task OnParametersSetAsync()
        {
        }

        /// <summary>
        /// Underload and overload share the "error" class, and any status other than the three
        /// named falls through to "unstable".
        /// </summary>
        string StateClass => WeightData.LoadcellStatus switch
        {
            LoadcellStatus.Stable => "stable",
            LoadcellStatus.Underloaded or LoadcellStatus.Overloaded => "error",
            _ => "unstable"
        };

        string StateText => WeightData.LoadcellStatus switch
        {
            LoadcellStatus.Stable => "Stabiel",
            LoadcellStatus.Underloaded => "Onderbelast",
            LoadcellStatus.Overloaded => "Overbelast",
            _ => "Niet stabiel"
        };

        private void SetNull()
        {
            WeightService.SetNull();
            BeepService.KeyBeep();
        }

        private void SetTarra()
        {
            WeightService.SetTarra();
            BeepService.KeyBeep();
        }

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "weight-strip");

            builder.OpenElement(2, "button");
            // The "active" class is added only when a positive tare is set, so a tare of 0 keeps
            // the plain style.
            builder.AddAttribute(3, "class", "tare " + (WeightData.Tarra > 0 ? "active" : ""));
            builder.AddAttribute(4, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, SetTarra));
            builder.AddMarkupContent(5, "<span class=\"caption\"><i class=\"fa fa-scale-unbalanced-flip\"></i> Tarra</span>");
            builder.OpenElement(6, "span");
            builder.AddAttribute(7, "class", "amount");
            builder.AddContent(8, WeightData.Tarra.ToString("f3"));
            builder.AddMarkupContent(9, "<small> kg</small>");
            builder.CloseElement();
            builder.CloseElement();

            builder.OpenElement(10, "button");
            builder.AddAttribute(11, "class", "weight " + StateClass);
            builder.AddAttribute(12, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, SetNull));
            builder.OpenElement(13, "span");
            builder.AddAttribute(14, "class", "caption");
            builder.AddMarkupContent(15, "<span class=\"state-dot\"></span>");
            builder.AddContent(16, StateText);
            builder.CloseElement();
            // While the loadcell is under- or overloaded, dashes replace the number so no invalid
            // weight is shown.
            if (WeightData.LoadcellStatus is LoadcellStatus.Underloaded or LoadcellStatus.Overloaded)
            {
                // The two branches use different sequence numbers (17 and 18–21), so the diffing
                // algorithm treats a switch between dashes and digits as a replacement, not an
                // in-place edit.
                builder.AddMarkupContent(17, "<span class=\"amount error\">– – – –</span>");
            }
            else
            {
                builder.OpenElement(18, "span");
                builder.AddAttribute(19, "class", "amount");
                // A floor scale shows two decimals and any other type three, so a weight of 0.5
                // appears as "0.50" or "0.500".
                builder.AddContent(20, WeightData.Weight.ToString(ScaleSettings.ScaleType == ScaleType.Floor ? "f2" : "f3"));
                builder.AddMarkupContent(21, "<small> kg</small>");
                builder.CloseElement();
            }
            builder.CloseElement();

            builder.CloseElement();
        }
    }
}
