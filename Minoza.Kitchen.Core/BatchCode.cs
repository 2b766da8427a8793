namespace Minoza.Kitchen.Core;

/// <summary>
/// The short code printed on the label and in its QR code. It is taken
/// from the batch id, so the same batch always gets the same code.
/// </summary>
public static class BatchCode
{
    /// <summary>Six digits, e.g. "600000".</summary>
    public static string FromId(Guid id)
    {
        var value = BitConverter.ToUInt32(id.ToByteArray(), 0) % 1_000_000;
        return value.ToString("D6");
    }
}
