// Stands in for Blazored.Modal's ModalParameters (package not served): named parameters for the component shown in a modal.
namespace Blazored.Modal;

public class ModalParameters
{
    private readonly Dictionary<string, object?> _parameters = new();

    /// <summary>Sets the [Parameter] <paramref name="parameterName"/> of the shown component.</summary>
    public ModalParameters Add(string parameterName, object? value)
    {
        _parameters[parameterName] = value;
        return this;
    }

    internal IReadOnlyDictionary<string, object?> Values => _parameters;
}
