/*
 * SQLite row naming a promotion file for one department.
 */
using SQLite;

namespace Minoza.Scale.Data;

public class ScalePromotion
{
    [PrimaryKey]
    public int Id { get; set; }

    public string FileName { get; set; } = string.Empty;
    public int DepartmentId { get; set; }
}
