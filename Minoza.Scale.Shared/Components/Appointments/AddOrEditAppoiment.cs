/*
 * Edit page for a single appointment that serves both the add and the edit route, built in
 * hand-written render-tree code instead of markup. OnParametersSetAsync loads or creates the
 * command object, and every field, picker and button writes straight into it. Text fields open an
 * on-screen keyboard modal, the date comes from an overlay picker, and time and status change
 * through buttons. Save sends the whole command through the mediator, while Delete asks for
 * confirmation first; both navigate back to the list on success.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Blazored.Modal;
using Blazored.Modal.Services;
using Minoza.Scale.Shared.Components.Shared;
using Minoza.Scale.Shared.Components.Shared.Keyboard;

namespace Minoza.Scale.Shared.Components.Appointments;

[Layout(typeof(Layout.AppointmentLayout))]
[Route("/appointments/{Id:int}/edit")]
[Route("/appointments/add")]
public class AddOrEditAppoiment : ComponentBase
{
    /// <summary>
    /// Added as a valueless attribute on every element and inside each raw markup string, so that
    /// scoped styles reach content built here by hand.
    /// </summary>
    private const string CssScope = "b-12xcpk60lt";

    /// <summary>
    /// While true, BuildRenderTree renders only the loader, so the form never shows an empty or
    /// half-loaded command.
    /// </summary>
    private bool isLoading;
    /// <summary>
    /// Guards Save against re-entry while an earlier send is still awaited, for example after a
    /// double tap.
    /// </summary>
    private bool isSaving;
    /// <summary>
    /// Set only by a failed Save and cleared on each parameter change; it marks the empty name
    /// field as invalid.
    /// </summary>
    private bool showValidation;
    
    /// <summary>
    /// Cascaded from an enclosing modal provider and may be null, in which case text editing only
    /// beeps and Delete does nothing.
    /// </summary>
    [CascadingParameter] 
    public IModalService? Modal { get; set; }
    [Inject]
    private AlertService AlertService { get; set; }
    
    [Inject]
    private NavigationManager NavManager { get; set; }
    
    [Parameter] public int? Id { get; set; }
    [Inject] private Infrastructure.Butcher.PageStateService PageStateService { get; set; }
    [Inject] private MediatR.IMediator Mediator { get; set; }

    /// <summary>
    /// Single mutable model shared by all handlers; it is sent as-is on Save, so each edit lands
    /// here directly.
    /// </summary>
    private AddOrEditAppointment command = new();
    /// <summary>
    /// Switches the date picker overlay on; SetDate switches it off again, whether or not a date
    /// was chosen.
    /// </summary>
    private bool showDatePicker;

    /// <summary>
    /// Runs on every parameter change, so moving between the edit and add routes within this
    /// component reloads or resets the command and clears the validation state.
    /// </summary>
    protected override async Task OnParametersSetAsync()
    {
        isLoading = true;
        showValidation = false;
        PageStateService.SetProperty("Afspraken", "/appointments");
        if (Id.HasValue)
        {
            
            command = await Mediator.Send(new GetAppointmentById(Id.Value));
        }
        else
        {
            command = new AddOrEditAppointment();
        }

        isLoading = false;
    }

    /// <summary>
    /// Known statuses map to fixed display labels; any other enum value falls back to its own name.
    /// </summary>
    public static string StatusText(Data.AppoimentStatus status) => status switch
    {
        Data.AppoimentStatus.New => "Nieuw",
        Data.AppoimentStatus.Ordered => "Besteld",
        Data.AppoimentStatus.Confirmed => "Bevestigd",
        Data.AppoimentStatus.Cancelled => "Geannuleerd",
        _ => status.ToString()
    };

    /// <summary>
    /// Lower-cases the enum name for use as a CSS class, e.g. Confirmed becomes "confirmed".
    /// </summary>
    public static string StatusClass(Data.AppoimentStatus status) => status.ToString().ToLowerInvariant();
    
    /// <summary>
    /// Null, empty and whitespace-only values all show the placeholder instead.
    /// </summary>
    private static string Display(string? value, string placeholder)
    {
        return string.IsNullOrWhiteSpace(value) ? placeholder : value;
    }
    
    /// <summary>
    /// Caller supplies a setter lambda that writes into the command, so one method serves every
    /// text field. The setter runs only when the modal closes without cancelling and returns a
    /// string.
    /// </summary>
    private async Task EditText(string title, string? value, Action<string?> setValue, bool textArea = false, bool autoCapitalize = true)
    {
        if (Modal == null)
        {
            BeepService.ErrorBeep();
            return;
        }
        BeepService.KeyBeep();
        
        var parameters = new ModalParameters();
        parameters.Add(nameof(InputKeyboard.StringValue), value);
        parameters.Add(nameof(InputKeyboard.TextArea), textArea);
        parameters.Add(nameof(InputKeyboard.Title), title);
        parameters.Add(nameof(InputKeyboard.AutoCapitalize), autoCapitalize);

        var modal = Modal.Show<InputKeyboard>(null, parameters, new ModalOptions
        {
            DisableBackgroundCancel = true,
            HideHeader = true,
            Class = "search-modal",
            Position = ModalPosition.TopLeft
        });

        var result = await modal.Result;
        if (!result.Cancelled && result.Data is string newValue)
        {
            setValue(newValue);
        }
    }
    
    private void OpenDatePicker()
    {
        BeepService.KeyBeep();
        showDatePicker = true;
    }
    
    /// <summary>
    /// Replaces only the date part and keeps the current time of day, e.g. picking the 5th while
    /// the time is 14:30 gives the 5th at 14:30. A null selection leaves the date unchanged.
    /// </summary>
    private void SetDate(EventArgsDateInputSelector args)
    {
        if (args?.SelectedDateTime != null)
        {
            var selected = args.SelectedDateTime.Value;
            command.Date = selected.Date + command.Date.TimeOfDay;
        }

        showDatePicker = false;
    }

    /// <summary>
    /// Steps the time and snaps it to a 15-minute slot within the same day. Example: 09:07 plus 15
    /// is 562 minutes, 37.47 slots, which rounds to 37 and gives 09:15. Slots clamp to 0..95, so
    /// the time stays between 00:00 and 23:45 and never rolls into another day. Math.Round here
    /// rounds exact halves to the even slot.
    /// </summary>
    private void ChangeTime(int minutes)
    {
        BeepService.KeyBeep();
        var current = command.Date.TimeOfDay.Add(TimeSpan.FromMinutes(minutes));
        var slots = (int)Math.Round(current.TotalMinutes / 15d);
        slots = Math.Clamp(slots, 0, 95);
        command.Date = command.Date.Date.AddMinutes(slots * 15);
    }

    private void SetStatus(Data.AppoimentStatus status)
    {
        BeepService.KeyBeep();
        command.Status = status;
    }

    /// <summary>
    /// Only the customer name is required; the other fields may stay empty.
    /// </summary>
    private async Task Save()
    {
        if (isSaving) return;

        if (string.IsNullOrWhiteSpace(command.CustomerName))
        {
            showValidation = true;
            BeepService.ErrorBeep();
            AlertService.ShowToast("Vul een naam in", ToastLevel.Error);
            return;
        }

        // Reset in finally so a failed send leaves the user on the form, able to try again.
        isSaving = true;
        try
        {
            BeepService.KeyBeep();
            await Mediator.Send(command);
            AlertService.ShowToast("Afspraak opgeslagen", ToastLevel.Success);
            NavManager.NavigateTo("/appointments");
        }
        catch (Exception)
        {
            BeepService.ErrorBeep();
            AlertService.ShowToast("Opslaan mislukt", ToastLevel.Error);
        }
        finally
        {
            isSaving = false;
        }
    }
    
    /// <summary>
    /// Only available in edit mode with a modal service.
    /// </summary>
    private async Task Delete()
    {
        if (!Id.HasValue || Modal == null) return;

        BeepService.KeyBeep();
        var parameters = new ModalParameters();
        parameters.Add(nameof(ConfirmModal.Title), "Afspraak verwijderen");
        parameters.Add(nameof(ConfirmModal.Message), $"Weet je zeker dat je de afspraak van {command.CustomerName} wilt verwijderen?");

        var confirm = Modal.Show<ConfirmModal>(null, parameters, new ModalOptions
        {
            HideHeader = true,
            DisableBackgroundCancel = true,
            Position = ModalPosition.Middle
        });
        var result = await confirm.Result;
        if (!result.Cancelled)
        {
            // Deletes only when the confirm modal returns exactly true; a cancel or any other data
            // keeps the appointment.
            if (result.Data is true)
            {
                await Mediator.Send(new DeleteAppointment(Id.Value));
                AlertService.ShowToast("Afspraak verwijderd", ToastLevel.Success);
                NavManager.NavigateTo("/appointments");
            }
        }
    }

    /// <summary>
    /// Sequence numbers are fixed constants per call site so the renderer can diff consecutive
    /// renders. The helpers open their own region, which explains the gaps of ten between the
    /// sequences passed to them.
    /// </summary>
    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        if (isLoading)
        {
            builder.OpenComponent<ScaleLoader>(0);
            builder.CloseComponent();
            return;
        }

        // The overlay is emitted before the form, and the form is still rendered underneath it.
        if (showDatePicker)
        {
            builder.AddMarkupContent(1, $"<div class=\"backdrop\" {CssScope}></div>");
            builder.OpenElement(2, "div");
            builder.AddAttribute(3, "class", "date-picker");
            builder.AddAttribute(4, CssScope);
            builder.OpenComponent<DateInputSelector>(5);
            builder.AddAttribute(6, "InitialDate", (DateTime?)command.Date);
            builder.AddAttribute(7, "OnSet", EventCallback.Factory.Create<EventArgsDateInputSelector>(this, SetDate));
            builder.CloseComponent();
            builder.CloseElement();
        }

        builder.OpenElement(8, "div");
        builder.AddAttribute(9, "class", "appointment-form");
        builder.AddAttribute(10, CssScope);

        builder.OpenElement(11, "div");
        builder.AddAttribute(12, "class", "form-header");
        builder.AddAttribute(13, CssScope);
        builder.OpenElement(14, "i");
        builder.AddAttribute(15, "class", "fa " + (Id.HasValue ? "fa-calendar-check" : "fa-calendar-plus"));
        builder.AddAttribute(16, CssScope);
        builder.CloseElement();
        builder.AddMarkupContent(17, " ");
        builder.AddContent(18, Id.HasValue ? "Afspraak wijzigen" : "Nieuwe afspraak");
        builder.CloseElement();

        builder.OpenElement(20, "div");
        builder.AddAttribute(21, "class", "form-body");
        builder.AddAttribute(22, CssScope);

        builder.OpenElement(23, "div");
        builder.AddAttribute(24, "class", "form-column customer");
        builder.AddAttribute(25, CssScope);
        // The invalid class appears only after a failed Save and only while the name is still
        // blank.
        AddField(builder, 26,
            "field " + (showValidation && string.IsNullOrWhiteSpace(command.CustomerName) ? "invalid" : ""),
            "fa-user", "Naam *",
            Display(command.CustomerName, "Tik om naam in te vullen"),
            EventCallback.Factory.Create(this, () => EditText("Naam", command.CustomerName, v => command.CustomerName = v, false, true)));
        AddField(builder, 36, "field", "fa-phone", "Telefoon",
            Display(command.PhoneNumber, "-"),
            EventCallback.Factory.Create(this, () => EditText("Telefoonnummer", command.PhoneNumber, v => command.PhoneNumber = v, false, false)));
        AddField(builder, 46, "field", "fa-envelope", "E-mail",
            Display(command.EmailAddress, "-"),
            EventCallback.Factory.Create(this, () => EditText("E-mailadres", command.EmailAddress, v => command.EmailAddress = v, false, false)));
        AddField(builder, 56, "field comment", "fa-comment", "Opmerking",
            Display(command.Comment, "Bijv. bestelling of wensen"),
            EventCallback.Factory.Create(this, () => EditText("Opmerking", command.Comment, v => command.Comment = v, true, true)));
        builder.CloseElement();

        builder.OpenElement(66, "div");
        builder.AddAttribute(67, "class", "form-column planning");
        builder.AddAttribute(68, CssScope);
        AddField(builder, 69, "field", "fa-calendar-alt", "Datum",
            command.Date.ToString("ddd d MMMM yyyy"),
            EventCallback.Factory.Create(this, OpenDatePicker));

        builder.OpenElement(79, "div");
        builder.AddAttribute(80, "class", "field time");
        builder.AddAttribute(81, CssScope);
        builder.AddMarkupContent(82, $"<label {CssScope}><i class=\"fa fa-clock\" {CssScope}></i> Tijd</label>");
        builder.OpenElement(83, "div");
        builder.AddAttribute(84, "class", "stepper");
        builder.AddAttribute(85, CssScope);
        AddStepButton(builder, 86, "fa-minus", () => ChangeTime(-15));
        builder.AddMarkupContent(91, " ");
        builder.OpenElement(92, "div");
        builder.AddAttribute(93, "class", "value");
        builder.AddAttribute(94, CssScope);
        builder.AddContent(95, command.Date.ToString("HH:mm"));
        builder.CloseElement();
        builder.AddMarkupContent(96, " ");
        AddStepButton(builder, 97, "fa-plus", () => ChangeTime(15));
        builder.CloseElement();
        builder.CloseElement();

        builder.OpenElement(103, "div");
        builder.AddAttribute(104, "class", "field status");
        builder.AddAttribute(105, CssScope);
        builder.AddMarkupContent(106, $"<label {CssScope}><i class=\"fa fa-tag\" {CssScope}></i> Status</label>");
        builder.OpenElement(107, "div");
        builder.AddAttribute(108, "class", "status-options");
        builder.AddAttribute(109, CssScope);
        // One touch element per enum value, marked selected when it equals the command's status;
        // each closure captures its own loop variable.
        foreach (var status in Enum.GetValues<Data.AppoimentStatus>())
        {
            builder.OpenComponent<TouchElement>(110);
            builder.AddAttribute(111, "Class", "status-option " + StatusClass(status) + " " + (command.Status == status ? "selected" : ""));
            builder.AddAttribute(112, "OnClick", EventCallback.Factory.Create(this, () => SetStatus(status)));
            builder.AddAttribute(113, "ChildContent", (RenderFragment)(content => content.AddContent(114, StatusText(status))));
            builder.CloseComponent();
        }
        builder.CloseElement();
        builder.CloseElement();
        builder.CloseElement();
        builder.CloseElement();

        builder.OpenElement(116, "div");
        builder.AddAttribute(117, "class", "form-actions");
        builder.AddAttribute(118, CssScope);
        // Delete button only exists in edit mode, matching the guard in Delete.
        if (Id.HasValue)
        {
            builder.OpenComponent<TouchElement>(119);
            builder.AddAttribute(120, "Class", "action-btn delete");
            builder.AddAttribute(121, "OnClick", EventCallback.Factory.Create(this, Delete));
            builder.AddAttribute(122, "ChildContent", (RenderFragment)(content =>
                content.AddMarkupContent(123, $"<i class=\"fa fa-trash-alt\" {CssScope}></i> Verwijderen")));
            builder.CloseComponent();
        }
        builder.OpenComponent<TouchElement>(124);
        builder.AddAttribute(125, "Class", "action-btn save");
        builder.AddAttribute(126, "OnClick", EventCallback.Factory.Create(this, Save));
        builder.AddAttribute(127, "ChildContent", (RenderFragment)(content =>
            content.AddMarkupContent(128, $"<i class=\"fa fa-check\" {CssScope}></i> Opslaan")));
        builder.CloseComponent();
        builder.CloseElement();

        builder.CloseElement();
    }

    /// <summary>
    /// Opening a region gives the inner sequences their own numbering, so the same 0..8 can be
    /// reused for every field without clashing with the caller.
    /// </summary>
    private static void AddField(RenderTreeBuilder builder, int sequence, string cssClass, string icon, string label, string value, EventCallback onClick)
    {
        builder.OpenRegion(sequence);
        builder.OpenComponent<TouchElement>(0);
        builder.AddAttribute(1, "Class", cssClass);
        builder.AddAttribute(2, "OnClick", onClick);
        builder.AddAttribute(3, "ChildContent", (RenderFragment)(content =>
        {
            content.AddMarkupContent(4, $"<label {CssScope}><i class=\"fa {icon}\" {CssScope}></i> {label}</label>");
            content.OpenElement(5, "div");
            content.AddAttribute(6, "class", "value");
            content.AddAttribute(7, CssScope);
            content.AddContent(8, value);
            content.CloseElement();
        }));
        builder.CloseComponent();
        builder.CloseRegion();
    }

    /// <summary>
    /// Instance method, unlike AddField, because the EventCallback is created with this component
    /// as receiver so a re-render follows each step.
    /// </summary>
    private void AddStepButton(RenderTreeBuilder builder, int sequence, string icon, Action onClick)
    {
        builder.OpenRegion(sequence);
        builder.OpenComponent<TouchElement>(0);
        builder.AddAttribute(1, "Class", "step");
        builder.AddAttribute(2, "OnClick", EventCallback.Factory.Create(this, onClick));
        builder.AddAttribute(3, "ChildContent", (RenderFragment)(content =>
            content.AddMarkupContent(4, $"<i class=\"fa {icon}\" {CssScope}></i>")));
        builder.CloseComponent();
        builder.CloseRegion();
    }
}
