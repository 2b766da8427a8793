namespace Minoza.Kitchen.Core.Contracts;

/// <summary>One labelled batch ("charge"), as the scale reports it and the server keeps it.</summary>
public class BatchDto
{
    public Guid Id { get; set; }

    /// <summary>Printed code, see <see cref="BatchCode"/>.</summary>
    public string Code { get; set; } = string.Empty;

    public int ProductId { get; set; }

    public string ProductName { get; set; } = string.Empty;

    public int? RecipeId { get; set; }

    public StorageType Storage { get; set; }

    public DateTime PreparedAt { get; set; }

    public DateTime UseBy { get; set; }

    public decimal? WeightKg { get; set; }

    public int LabelCount { get; set; }

    public int? EmployeeId { get; set; }

    public string? EmployeeInitials { get; set; }

    public Allergens Allergens { get; set; }

    public Allergens MayContain { get; set; }

    public string DeviceName { get; set; } = string.Empty;

    /// <summary>Batch this one was made from, e.g. the frozen batch it was thawed from.</summary>
    public Guid? SourceBatchId { get; set; }

    public BatchStatus Status { get; set; }
}

/// <summary>Where a batch stands; sent as a number.</summary>
public enum BatchStatus
{
    /// <summary>Still in stock; the default, as batches made offline never set it.</summary>
    Open = 0,
    Used,
    Discarded,
    Ontdooid,
}

/// <summary>Closes a batch (<c>POST api/scale/batches/close</c>).</summary>
public class CloseBatchRequest
{
    public Guid BatchId { get; set; }

    public BatchStatus Status { get; set; }

    public string? Reason { get; set; }

    public DateTime ClosedAt { get; set; }

    public string? EmployeeInitials { get; set; }
}
