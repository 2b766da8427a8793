/*
 * Product picker shown as a modal. It loads all products once through MediatR, then filters them
 * by an on-screen keyboard and shows the matches four per page. Each key press or backspace
 * rebuilds the matches and jumps back to page one. Selecting a product closes the modal with that
 * product as its result, while closing returns a cancel result.
 */
using Blazored.Modal;
using Blazored.Modal.Services;
using Minoza.Scale.Data;
using Minoza.Scale.Shared.Components.Settings;
using Minoza.Scale.Shared.Components.Shared;
using Minoza.Scale.Shared.Utils;
using MediatR;
using Microsoft.AspNetCore.Components;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace Minoza.Scale.Shared.Components.Labeling
{
    [Route("/search")]
    public partial class Search : ComponentBase
    {
        [CascadingParameter] public DeviceSettings DeviceSettings { get; set; } = new();

        [CascadingParameter] public BlazoredModalInstance ModalInstance { get; set; }

        public List<Product> Products { get; set; } = new();

        public List<Product> SearchItems { get; set; } = new();

        public IEnumerable<Product> PagedItems { get; set; } = new List<Product>();

        int PageNumber = 1;

        /// <summary>
        /// Stays null until the first search, and a comparison with null is false, so the first
        /// HandleChangePage call passes the range check.
        /// </summary>
        int? PagesCount = null;

        public string SearchString { get; set; } = "";

        public string Space { get; set; } = " ";

        [Inject] IMediator Mediator { get; set; } = null!;

        public bool IsLoading { get; set; }

        /// <summary>
        /// Only upper-case letters can be typed, which matches the upper-cased names compared in
        /// OnSearch.
        /// </summary>
        List<List<string>> Keyboard = new()
       {
            new() { "Q", "W", "E", "R", "T", "Y", "U", "I", "O", "P"},
            new() { "A", "S", "D", "F", "G", "H", "J", "K", "L"},
            new() { "Z", "X", "C", "V", "B", "N", "M"}
       };

        protected override async Task OnInitializedAsync()
        {
            IsLoading = true;
            var products = await Mediator.Send(new GetProducts());
            Products = products.Products;
            IsLoading = false;
            StateHasChanged();
        }

        void OnSearch()
        {
            // Until a key is pressed, SearchItems stays empty. An empty SearchString matches every
            // product, so after backspacing to nothing all products are listed again.
            SearchItems = Products.Where(i => i.Name.ToUpper().Contains(SearchString)).ToList();
            // Passing false skips the key beep, since OnKeyClick and OnBackspace have already
            // beeped.
            HandleChangePage(1, false);
        }

        void OnKeyClick(string key)
        {
            BeepService.KeyBeep();
            SearchString += key;
            OnSearch();
        }

        void OnBackspace()
        {
            BeepService.KeyBeep();
            // Backspace on an empty string does not remove anything but still reruns the search.
            if (SearchString.Length > 0)
            {
                SearchString = SearchString.Remove(SearchString.Length - 1);
            }
            OnSearch();
        }

        void CloseModal()
        {
            BeepService.KeyBeep();
            ModalInstance.CloseAsync(Blazored.Modal.Services.ModalResult.Cancel());
        }

        void SelectProduct(Product product)
        {
            BeepService.KeyBeep();
            ModalInstance.CloseAsync(Blazored.Modal.Services.ModalResult.Ok(product));
        }



        void HandleChangePage(int page, bool useBeep = true)
        {
            // Out-of-range pages only give an error beep and leave the current page and items
            // unchanged.
            if (page < 1 || page > PagesCount)
            {
                BeepService.ErrorBeep();
                return;
            }
            if (useBeep)
            {
                BeepService.KeyBeep();
            }
            PageNumber = page;
            // With nine matches, page 3 skips eight and takes one; PagesCount becomes (9 + 3) / 4
            // = 3. With zero matches, the Math.Max floor keeps the page count at one, so page 1
            // stays valid.
            PagedItems = SearchItems.Skip((PageNumber - 1) * 4).Take(4).ToArray();
            PagesCount = Math.Max(1, (SearchItems.Count + 3) / 4);
            StateHasChanged();
        }

        string GetClass()
        {
            // The zoom classes are chosen only for the two listed scale types; any other type gets
            // no extra class.
            if (DeviceSettings.ScaleType == ScaleType.CSM13250)
            {
                return "zoom";
            }
            if (DeviceSettings.ScaleType == ScaleType.CSM13560XL)
            {
                return "zoom drarevex-max";
            }
            return string.Empty;
        }
    }
}
