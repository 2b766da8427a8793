/*
 * Three-way weighing outcome: below range, acceptable, or above range.
 */
namespace Minoza.Scale.Shared.Components.Butcher.Recipe
{
    public enum WeighResult
    {
        Under,
        Ok,
        Over
    }
}
