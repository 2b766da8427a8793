/*
 * Holds the employee signed in on this device. Reading Employee clears it once more than three
 * hours have passed since the last Touch or assignment.
 */
using Minoza.Kitchen.Core.Contracts;

namespace Minoza.Kitchen.Scale.Services;

/// <summary>
/// De ingelogde medewerker op dit toestel. Vergrendelt na drie uur
/// ongebruik.
/// </summary>
public class KitchenSession
{
    private static readonly TimeSpan IdleTimeout = TimeSpan.FromHours(3);

    private EmployeeDto? _employee;
    private DateTime _lastActivity = DateTime.Now;

    public EmployeeDto? Employee
    {
        get
        {
            if (_employee is not null && DateTime.Now - _lastActivity > IdleTimeout)
            {
                _employee = null;
            }
            return _employee;
        }
        set
        {
            _employee = value;
            Touch();
            // Changed is raised only by the setter, not when the getter clears an idle session.
            Changed?.Invoke();
        }
    }

    public event Action? Changed;

    public void Touch() => _lastActivity = DateTime.Now;
}
