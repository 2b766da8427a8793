/*
 * Declares the MediatR request for the recipe list; it carries no parameters.
 */
using MediatR;

namespace Minoza.Scale.Shared.Components.Butcher.Recipe
{
    public record GetRecipes : IRequest<GetRecipesResult>;
}
