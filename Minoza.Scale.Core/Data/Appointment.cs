/*
 * SQLite row for one customer appointment, with an Id the database numbers on insert and a status
 * from AppoimentStatus.
 */
using SQLite;

namespace Minoza.Scale.Data;

public class Appointment
{
    [PrimaryKey, AutoIncrement]
    public int Id { get; set; }

    public DateTime Date { get; set; }
    public string CustomerName { get; set; } = string.Empty;
    public string? PhoneNumber { get; set; }
    public string? EmailAddress { get; set; }
    public string? Comment { get; set; }
    public AppoimentStatus Status { get; set; }
}
