/*
 * SQLite row of per-device settings: screen offsets, department, scale model, data source and
 * feature switches.
 */
using SQLite;

namespace Minoza.Scale.Data;

public class DeviceSettings
{
    [PrimaryKey, AutoIncrement]
    public int Id { get; set; }

    public bool IsDevelopmendMode { get; set; }
    public bool SyncDataByStartup { get; set; }
    public int LeftOffset { get; set; }
    public int TopOffset { get; set; }
    public int ScaleDepartment { get; set; }
    public ScaleType ScaleType { get; set; }
    public DataSource DataSource { get; set; }
    public string? JidaBoardName { get; set; }
    public bool ShowFeedBtn { get; set; }
    public bool UseButcher { get; set; }
    public bool UseSelfService { get; set; }

    /// <summary>
    /// True for both Drarevex models, so every alias of those two ScaleType values, such as Fresh
    /// or Mettler, matches too.
    /// </summary>
    public bool IsDrarevex() => ScaleType is ScaleType.Drarevex or ScaleType.DrarevexMax;
}
