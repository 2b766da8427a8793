/*
 * SQLite row for a department's product group, keyed by an Id that the code sets, with a sort
 * Order and a self-service flag.
 */
using SQLite;

namespace Minoza.Scale.Data;

public class ProductGroup
{
    [PrimaryKey]
    public int Id { get; set; }

    public int ExternalId { get; set; }
    public int DepartmentId { get; set; }
    public string Name { get; set; } = string.Empty;
    public int Order { get; set; }
    public bool IsSelfServiceGroup { get; set; }
}
