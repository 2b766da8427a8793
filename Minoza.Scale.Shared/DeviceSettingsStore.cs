/*
 * Keeps device settings as a string-keyed dictionary persisted to a JSON file in local application
 * data. Each value is stored as its own JSON text, so typed reads deserialize that text into the
 * requested type. The static constructor loads the file once. Every SetValue raises DataChanged,
 * and the handler subscribed there rewrites the whole file.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json;

namespace Minoza.Scale.Shared;

public static class DeviceSettingsStore
{
    public const string FileName = "DeviceSettings.json";
    private static readonly string Path;
    private static Dictionary<string, string> Data;

    static DeviceSettingsStore()
    {
        Path = MakePath(DeviceSettingsStore.FileName);
        Data = new Dictionary<string, string>();
        // Save runs through the public event, so it fires on every SetValue together with any
        // outside subscribers.
        DataChanged += (sender, args) => { DeviceSettingsStore.Save(); };
        DeviceSettingsStore.Load();
    }

    /// <summary>
    /// Joins the path with a backslash, Windows style.
    /// </summary>
    private static string MakePath(string fileName) => Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData) + "\\" + fileName;

    private static void Load()
    {
        if (!File.Exists(DeviceSettingsStore.Path)) { return; }

        using StreamReader sr = new StreamReader(DeviceSettingsStore.Path, System.Text.Encoding.UTF8);
        DeviceSettingsStore.Data = (Dictionary<string, string>)new JsonSerializer().Deserialize(sr, typeof(Dictionary<string, string>));
        DeviceSettingsStore.Data = DeviceSettingsStore.Data ?? new Dictionary<string, string>();
    }

    private static void Save()
    {
        using StreamWriter sw = new StreamWriter(DeviceSettingsStore.Path, false, System.Text.Encoding.UTF8);
        using JsonWriter writer = new JsonTextWriter(sw);
        new JsonSerializer().Serialize(writer, DeviceSettingsStore.Data);
    }

    /// <summary>
    /// The default is returned only when the key is absent. For example, SetValue("x", 5) stores
    /// "5", and GetValue&lt;int&gt;("x", 0) then returns 5.
    /// </summary>
    public static T GetValue<T>(string id, T defaultValue)
        => DeviceSettingsStore.Data.ContainsKey(id)
            ? JsonConvert.DeserializeObject<T>(DeviceSettingsStore.Data[id])
            : defaultValue;

    public static void SetValue<T>(string id, T value)
    {
        DeviceSettingsStore.Data[id] = JsonConvert.SerializeObject(value);
        OnDataChanged();
    }

    /// <summary>
    /// On first access the default is stored, which also writes the file.
    /// </summary>
    public static T GetOrSetValue<T>(string id, T defaultVal)
    {
        if (!DeviceSettingsStore.Data.ContainsKey(id))
            SetValue<T>(id, defaultVal);

        return DeviceSettingsStore.GetValue<T>(id, defaultVal);
    }

    public static bool HasValue(string id) => DeviceSettingsStore.Data.ContainsKey(id);

    public static event EventHandler DataChanged;

    private static void OnDataChanged()
    {
        EventHandler handler = DeviceSettingsStore.DataChanged;
        handler?.Invoke(null, EventArgs.Empty);
    }
}
