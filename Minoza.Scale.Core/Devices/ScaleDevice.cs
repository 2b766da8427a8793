namespace Minoza.Scale.Core.Devices;

/// <summary>A scale as the back office lists it; <see cref="Id"/> is the deviceId the other calls take.</summary>
public sealed record ScaleDevice(string Id);
