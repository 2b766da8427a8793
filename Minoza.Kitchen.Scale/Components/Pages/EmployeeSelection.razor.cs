/*
 * Lets the operator pick who is working from the employees in the store's catalog, and marks the
 * tile whose Id matches the employee already held in the shared KitchenSession. A click stores
 * that employee in the session and then navigates back to the page named in the `terug` query
 * value. If that value is unusable, it goes to the app's root instead. An empty catalog leaves the
 * tile grid empty and adds a notice below it.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Minoza.Kitchen.Scale.Services;
using Minoza.Kitchen.Core.Contracts;

namespace Minoza.Kitchen.Scale.Components.Pages;

[Route("/medewerker")]
public class EmployeeSelection : ComponentBase
{
    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.AddMarkupContent(0, "<div class=\"page-title\"><h1>Wie ben je?</h1></div>\r\n");
        builder.AddMarkupContent(1, "<p class=\"muted\">Je initialen komen op het etiket en in de HACCP-registratie.</p>\r\n\r\n");
        builder.OpenElement(2, "div");
        builder.AddAttribute(3, "class", "tiles");
        foreach (var employee in Store.Catalog.Employees)
        {
            builder.OpenElement(4, "button");
            builder.AddAttribute(5, "class", "tile product " + (Session.Employee?.Id == employee.Id ? "selected" : ""));
            // Each foreach iteration has its own `employee` variable, so every tile's lambda
            // chooses its own employee and not the last one in the list.
            builder.AddAttribute(6, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => Choose(employee)));
            builder.OpenElement(7, "div");
            builder.AddAttribute(8, "class", "title");
            builder.AddContent(9, employee.Name);
            builder.CloseElement();
            builder.AddMarkupContent(10, "\r\n            ");
            builder.OpenElement(11, "div");
            builder.AddAttribute(12, "class", "sub");
            builder.AddContent(13, employee.Initials);
            builder.CloseElement();
            builder.CloseElement();
        }
        builder.CloseElement();
        // The notice comes after the grid is closed, so it sits beneath the empty tiles container
        // rather than inside it.
        if (Store.Catalog.Employees.Count == 0)
            builder.AddMarkupContent(14, "<div class=\"empty\">Er zijn nog geen medewerkers ingesteld in het keukenbeheer.</div>");
    }

    [SupplyParameterFromQuery(Name = "terug")]
    [Parameter]
    public string? ReturnUrl { get; set; }

    private void Choose(EmployeeDto employee)
    {
        // The session is set before navigating, so the page we return to already sees the chosen
        // employee.
        Session.Employee = employee;
        // Only relative, in-app routes. `terug` is user-controlled, so without this check it
        // would be an open redirect: `?terug=https://evil.example` would navigate the kitchen
        // display off the app.
        var target = string.IsNullOrEmpty(ReturnUrl) || ReturnUrl.Contains("://") || ReturnUrl.StartsWith("medewerker")
            || ReturnUrl.Contains(':') || ReturnUrl.Replace('\\', '/').StartsWith("//")
            ? ""
            : ReturnUrl;
        // Examples: `?terug=weg` navigates to "weg". `?terug=medewerker` gives "" so the user
        // isn't sent back to this same page. Any value with a colon, or one starting with two
        // slashes either way round, also gives "". NavigateTo resolves "" to the app's base
        // address.
        Navigation.NavigateTo(target);
    }

    [Inject]
    private NavigationManager Navigation { get; set; } = null!;

    [Inject]
    private KitchenSession Session { get; set; } = null!;

    [Inject]
    private KitchenStore Store { get; set; } = null!;
}
