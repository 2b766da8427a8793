// Stands in for Blazored.Modal's IModalReference (package not served): an open modal.
namespace Blazored.Modal.Services;

public interface IModalReference
{
    /// <summary>Completes when the modal closes, with the result it closed with.</summary>
    Task<ModalResult> Result { get; }

    /// <summary>Closes the modal (as Ok without data).</summary>
    void Close();
}
