namespace Minoza.Kitchen.Core;

/// <summary>Unit of an ingredient quantity or a recipe yield.</summary>
public enum QuantityUnit
{
    Gram,
    Milliliter,
    Piece,
    Teaspoon,
    Tablespoon,
}
