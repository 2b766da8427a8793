// Stands in for Blazored.Modal's ModalPosition (package not served): the positions Minoza.Scale.Shared uses.
namespace Blazored.Modal;

public enum ModalPosition
{
    Middle,
    TopCenter,
    TopLeft,

    // The butcher product selection asks for Top where its sibling screens ask for TopCenter.
    Top = TopCenter
}
