/*
 * Names the two sides of a remote session: viewer and device.
 */
namespace Minoza.Scale.Core.RemoteSessions;
public enum RemoteSessionRole { Viewer, Device }
