using SQLite;

namespace Minoza.Scale.Data;

public class LabelItem
{
    [PrimaryKey, AutoIncrement]
    public int Id { get; set; }

    [Indexed]
    public int LabelId { get; set; }

    public string? Description { get; set; }
    public ItemType Type { get; set; }
    public string? Content { get; set; }

    /// <summary>A C# expression over <c>data</c> (LabelData) and <c>kg</c>; the item prints only when it is true.</summary>
    public string? Condition { get; set; }

    public string? Font { get; set; }
    public int FontSize { get; set; }
    public LabelFontStyle FontStyle { get; set; }
    public bool IsMainItem { get; set; }
    public int Left { get; set; }
    public int Top { get; set; }
    public int Width { get; set; }
    public int Height { get; set; }
    public int MaxChars { get; set; }
    public int MaxRows { get; set; }
    public int RowHeight { get; set; }
    public int Rotation { get; set; }

    /// <summary>Id of the item printed instead when the text needs more than MaxRows lines.</summary>
    public int? AlternativeLabelItem { get; set; }
}
