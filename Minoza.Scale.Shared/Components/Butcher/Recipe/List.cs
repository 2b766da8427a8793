/*
 * Loads every recipe, plus every production run whose DateFinished is still null, from the store
 * office database and attaches each run's steps. Recipes come back sorted by name and runs by
 * creation time. One connection serves the whole request and is disposed when Handle returns.
 */
using Dommel;

namespace Minoza.Scale.Shared.Components.Butcher.Recipe;

/// <summary>
/// Result of GetRecipes. Both arrays start empty rather than null, so callers can iterate them even
/// when nothing was assigned.
/// </summary>
public record GetRecipesResult
{
    public Data.Recipe[] Recipes { get; set; } = [];

    public Data.RecipeProduction[] Productions { get; set; } = [];
}

public class GetRecipesHandler
    : MediatR.IRequestHandler<GetRecipes, GetRecipesResult>
{
    private readonly Infrastructure.IDbConnectionFactory _dbConnectionFactory;

    public GetRecipesHandler(
        Infrastructure.IDbConnectionFactory dbConnectionFactory
    )
    {
        _dbConnectionFactory = dbConnectionFactory;
    }

    public async Task<GetRecipesResult> Handle(
        GetRecipes request,
        CancellationToken cancellationToken
    )
    {
        using var con = await _dbConnectionFactory.CreateTelsaFenConnectionAsync();

        var recipes = await con.GetAllAsync<Data.Recipe>();

        var rawProductions = await con.SelectAsync<Data.RecipeProduction>(
            i => null == i.DateFinished
        );

        var productions = rawProductions.ToArray();

        // Each unfinished run costs one extra query. Its steps are sorted by StepOrder with Id
        // breaking ties, and the sorted array is written back onto the same run object held in the
        // array.
        foreach (Data.RecipeProduction production in productions)
        {
            var steps = await con.SelectAsync<Data.RecipeProductionStep>(
                s => s.RecipeProductionId == production.Id
            );

            production.Steps = [.. steps.OrderBy(s => s.StepOrder).ThenBy(s => s.Id)];
        }

        return new GetRecipesResult
        {
            Recipes = [.. recipes.OrderBy(r => r.Name)],
            Productions = [.. productions.OrderBy(p => p.DateCreated)],
        };
    }
}
