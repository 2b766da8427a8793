/*
 * SQLite row of a label's size and description. Items is not mapped, so a plain load leaves it as
 * an empty list, and the items themselves live in their own table.
 */
using SQLite;

namespace Minoza.Scale.Data;

public class Label
{
    [PrimaryKey]
    public int Id { get; set; }

    public string? Description { get; set; }
    public int Width { get; set; }
    public int Height { get; set; }

    /// <summary>Stored in their own table (LabelItem.LabelId).</summary>
    [Ignore]
    public List<LabelItem> Items { get; set; } = new List<LabelItem>();
}
