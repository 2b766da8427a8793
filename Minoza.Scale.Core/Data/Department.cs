/*
 * SQLite row for a department, keyed by an Id that the code sets rather than the database.
 */
using SQLite;

namespace Minoza.Scale.Data;

public class Department
{
    [PrimaryKey]
    public int Id { get; set; }

    public string Name { get; set; } = string.Empty;
    public CustomerScreenType CustomerScreenType { get; set; }
}
