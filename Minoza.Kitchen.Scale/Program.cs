/*
 * Lets Velopack handle its install hooks first, removing the agent and its startup shortcut before
 * an uninstall. It then sets the Dutch culture and runs the WinForms MainWindow.
 */
using System.Globalization;
using Minoza.Kitchen.Scale;
using Minoza.Kitchen.Scale.Services;
using Minoza.Scale.Agent.Client;
using Velopack;

namespace Minoza.Kitchen.Scale;

static class Program
{
    [STAThread]
    static void Main()
    {
        VelopackApp.Build()
            .OnBeforeUninstallFastCallback(_ =>
            {
                AgentInstaller.Uninstall();
                StartupShortcut.Remove(ScaleAgentService.ShortcutName);
            })
            .Run();

        var dutch = CultureInfo.GetCultureInfo("nl-NL");
        // Setting the default thread cultures as well makes threads started later format numbers
        // and times in Dutch.
        CultureInfo.CurrentCulture = dutch;
        CultureInfo.DefaultThreadCurrentCulture = dutch;
        CultureInfo.CurrentUICulture = dutch;
        CultureInfo.DefaultThreadCurrentUICulture = dutch;

        ApplicationConfiguration.Initialize();
        System.Windows.Forms.Application.Run(new MainWindow());
    }
}
