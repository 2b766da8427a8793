/*
 * Loads one recipe by id, together with its steps, through a MediatR handler. The handler opens a
 * connection, fetches the recipe by key with Dommel, then selects and orders its steps.
 */
using Minoza.Scale.Data;
using Dommel;
using MediatR;
using Minoza.Scale.Shared.Infrastructure;

namespace Minoza.Scale.Shared.Components.Butcher.Recipe
{
    public record GetRecipeDetails(int Id) : IRequest<Minoza.Scale.Data.Recipe>;

    public class GetRecipeDetailsHandler : IRequestHandler<GetRecipeDetails, Minoza.Scale.Data.Recipe>
    {
        private readonly IDbConnectionFactory _dbConnectionFactory;

        public GetRecipeDetailsHandler(IDbConnectionFactory dbConnectionFactory)
        {
            _dbConnectionFactory = dbConnectionFactory;
        }

        public async Task<Minoza.Scale.Data.Recipe> Handle(GetRecipeDetails request, CancellationToken cancellationToken)
        {
            using var con = await _dbConnectionFactory.CreateTelsaFenConnectionAsync();
            var recipe = await con.GetAsync<Minoza.Scale.Data.Recipe>(request.Id);
            // A missing recipe returns null at once, without querying steps.
            if (recipe is null)
            {
                return null;
            }

            var recipeSteps = await con.SelectAsync<RecipeStep>(s => s.RecipeId == request.Id);

            // Id breaks ties between equal StepOrder values, so the step order is always
            // deterministic.
            recipe.RecipeSteps = recipeSteps.OrderBy(s => s.StepOrder).ThenBy(s => s.Id).ToList();
            return recipe;
        }
    }
}
