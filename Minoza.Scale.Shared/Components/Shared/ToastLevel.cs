/*
 * Toast severity levels, declared in order Info, Success, Warning, Error.
 */
using Microsoft.AspNetCore.Components;

namespace Minoza.Scale.Shared.Components.Shared
{
    public enum ToastLevel
    {
        Info,
        Success,
        Warning,
        Error
    }
}
