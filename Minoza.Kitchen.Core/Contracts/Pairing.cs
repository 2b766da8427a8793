namespace Minoza.Kitchen.Core.Contracts;

/// <summary>Answer to <c>POST api/scale/pairing</c>: the code an admin enters in the kitchen management.</summary>
public class PairingStartResponse
{
    public Guid PairingId { get; set; }

    public string Code { get; set; } = string.Empty;

    /// <summary>In UTC.</summary>
    public DateTime ExpiresAt { get; set; }
}

/// <summary>Answer to <c>GET api/scale/pairing/{id}</c>.</summary>
public class PairingStatusResponse
{
    public bool Approved { get; set; }

    public bool Expired { get; set; }

    public string? ApiKey { get; set; }

    public string? DeviceName { get; set; }
}
