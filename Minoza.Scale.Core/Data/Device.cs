/*
 * SQLite row holding only an Id that the database numbers on insert.
 */
using SQLite;

namespace Minoza.Scale.Data;

public class Device
{
    [PrimaryKey, AutoIncrement]
    public int Id { get; set; }
}
