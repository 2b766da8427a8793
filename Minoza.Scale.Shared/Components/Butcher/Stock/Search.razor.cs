/*
 * Product picker shown inside a Blazored modal. An on-screen keyboard and a text box build
 * SearchString, and every change filters Products by name, ignoring case, down to at most four
 * hits. Tapping a hit closes the modal with that Product as an Ok result, and the cross key closes
 * it as Cancel. Every key, backspace and close plays the key beep before it acts.
 */
using Blazored.Modal;
using MediatR;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Slagerij.Core.Data;
using Slagerij.Core.Data.Models;

namespace Minoza.Scale.Shared.Components.Butcher.Stock;

[Route("/butcher/search")]
public class Search : ComponentBase
{
    public List<Product> Products { get; set; } = new();
    /// <summary>
    /// OnSearch rebuilds this from Products on every change. It holds at most four entries, in the
    /// order they appear in Products.
    /// </summary>
    public List<Product> SearchItems { get; set; } = new();

    /// <summary>
    /// Three letter rows. Each key appends its own string to SearchString. Close, space and
    /// backspace are rendered separately as a fourth row.
    /// </summary>
    private List<List<string>> Keyboard = new()
    {
        new List<string>()
        {
            "Q", "W", "E", "R", "T", "Y", "U", "I", "O", "P"
        },
        new List<string>()
        {
            "A", "S", "D", "F", "G", "H", "J", "K", "L"
        },
        new List<string>()
        {
            "Z", "X", "C", "V", "B", "N", "M"
        }
    };

    public string SearchString { get; set; } = "";
    /// <summary>
    /// The space bar appends this, so a search can span words, for example "KIP FILET".
    /// </summary>
    public string Space { get; set; } = " ";

    [CascadingParameter]
    BlazoredModalInstance ModalInstance { get; set; } = default!;

    [Inject]
    private IMediator Mediator { get; set; } = default!;

    private void OnSearch()
    {
        // Both sides are upper-cased, so "kip" matches "Kipfilet". An empty SearchString matches
        // every name, so the first four products show.
        SearchItems = Products.Where(i => i.Naam.ToUpper().Contains(SearchString.ToUpper())).Take(4).ToList();
    }

    private void OnKeyClick(string key)
    {
        BeepService.KeyBeep();

        SearchString += key;
        OnSearch();
    }

    private void OnBackspace()
    {
        BeepService.KeyBeep();

        // Backspace on an empty string changes nothing, but it still beeps and reruns the filter.
        if (SearchString.Length > 0)
        {
            SearchString = SearchString.Remove(SearchString.Length - 1);
        }

        OnSearch();
    }

    private void CloseModal()
    {
        BeepService.KeyBeep();

        // A Cancel result lets the opener see Cancelled and get no product.
        ModalInstance.CloseAsync(Blazored.Modal.Services.ModalResult.Cancel());
    }

    private void SelectProduct(Product product)
    {
        BeepService.KeyBeep();

        // The chosen Product is returned as the modal's Ok data.
        ModalInstance.CloseAsync(Blazored.Modal.Services.ModalResult.Ok(product));
    }

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenElement(0, "div");
        builder.AddAttribute(1, "class", "searcher");

        builder.OpenElement(3, "div");
        builder.AddAttribute(4, "class", "search-bar");
        builder.OpenElement(6, "input");
        builder.AddAttribute(7, "class", "test");
        builder.AddAttribute(8, "placeholder", "Zoek op naam of nummer");
        builder.AddAttribute(9, "autofocus");
        builder.AddAttribute(10, "value", BindConverter.FormatValue(SearchString));
        // The DOM change event fires when an edit is committed, not on each keystroke. Typed text
        // is written to SearchString and filtered only at that point.
        builder.AddAttribute(11, "onchange", EventCallback.Factory.CreateBinder(this, (string value) => { SearchString = value; OnSearch(); }, SearchString));
        // Marks value as updated by the browser, so the renderer keeps the input in step with
        // SearchString after on-screen key presses.
        builder.SetUpdatesAttributeName("value");
        builder.CloseElement();
        builder.CloseElement();

        builder.OpenElement(14, "div");
        builder.AddAttribute(15, "class", "search-result");

        foreach (var item in SearchItems)
        {
            builder.OpenElement(17, "div");
            builder.AddAttribute(18, "class", "result-item");
            builder.AddAttribute(19, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => SelectProduct(item)));

            builder.OpenElement(21, "div");
            builder.AddAttribute(22, "class", "description");
            builder.AddContent(24, item.Naam);
            builder.CloseElement();

            builder.OpenElement(26, "div");
            builder.AddAttribute(27, "class", "price");
            builder.AddContent(29, item.ConsumentPrijs.ToString("c2"));
            builder.CloseElement();

            builder.OpenElement(31, "div");
            builder.AddAttribute(32, "class", "group");
            builder.OpenElement(34, "span");
            builder.AddAttribute(35, "class", "group-badge");
            // The badge shows the name of the first product group in ProductGroepen.
            builder.AddContent(37, item.ProductGroepen.First().Productgroep.Naam);
            builder.CloseElement();
            builder.CloseElement();

            builder.CloseElement();
        }

        builder.CloseElement();

        builder.OpenElement(39, "div");
        builder.AddAttribute(40, "class", "keyboard");

        foreach (var row in Keyboard)
        {
            builder.OpenElement(42, "div");
            builder.AddAttribute(43, "class", "keyboard-row");

            foreach (var key in row)
            {
                builder.OpenElement(45, "div");
                builder.AddAttribute(46, "class", "key");
                // Each lambda captures its own key from the inner loop, so a tap appends that
                // key's letter.
                builder.AddAttribute(47, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => OnKeyClick(key)));
                builder.AddContent(49, key);
                builder.CloseElement();
            }

            builder.CloseElement();
        }

        builder.OpenElement(50, "div");
        builder.AddAttribute(51, "class", "keyboard-row");

        builder.OpenElement(53, "div");
        builder.AddAttribute(54, "class", "key action");
        builder.AddAttribute(55, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, CloseModal));
        builder.AddMarkupContent(57, "<i class=\"fa fa-times\"></i>");
        builder.CloseElement();

        builder.OpenElement(59, "div");
        builder.AddAttribute(60, "class", "key space");
        // The space key has no content, only its CSS class.
        builder.AddAttribute(61, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => OnKeyClick(Space)));
        builder.CloseElement();

        builder.OpenElement(64, "div");
        builder.AddAttribute(65, "class", "key action");
        builder.AddAttribute(66, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, OnBackspace));
        builder.AddMarkupContent(68, "Backspace");
        builder.CloseElement();

        builder.CloseElement();
        builder.CloseElement();
        builder.CloseElement();
    }
}
