/*
 * Declares _Imports with an empty Execute method, so it has no run-time behaviour.
 */
namespace Minoza.Kitchen.Scale.Components;

public class _Imports
{
    protected void Execute()
    {
    }
}
