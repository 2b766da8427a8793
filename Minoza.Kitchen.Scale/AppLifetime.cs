/*
 * Restarts or exits the WinForms application. When the first open form has a window handle, the
 * call is queued to the UI thread through that form; otherwise it runs directly on the caller's
 * thread.
 */
using System.Windows.Forms;
using Minoza.Kitchen.Scale.Services;

namespace Minoza.Kitchen.Scale;

public class AppLifetime : IAppLifetime
{
    public void Restart() => RunOnUiThread(System.Windows.Forms.Application.Restart);

    public void Exit() => RunOnUiThread(System.Windows.Forms.Application.Exit);

    private static void RunOnUiThread(Action action)
    {
        var window = System.Windows.Forms.Application.OpenForms.Count > 0
            ? System.Windows.Forms.Application.OpenForms[0]
            : null;
        if (window is not null && window.IsHandleCreated)
        {
            window.BeginInvoke(action);
        }
        else
        {
            action();
        }
    }
}
