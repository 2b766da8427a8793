/*
 * Loads one production run by id together with its steps. The steps are sorted by StepOrder and
 * then Id, the same order the list and start handlers use.
 */
using Dommel;

namespace Minoza.Scale.Shared.Components.Butcher.Recipe;

public record GetProductionProcess(int Id) : MediatR.IRequest<Data.RecipeProduction>;

public class GetProductionProcessHandler(Infrastructure.IDbConnectionFactory dbConnectionFactory)
    : MediatR.IRequestHandler<GetProductionProcess, Data.RecipeProduction>
{
    private readonly Infrastructure.IDbConnectionFactory _dbConnectionFactory =
        dbConnectionFactory;

    public async Task<Data.RecipeProduction> Handle(
        GetProductionProcess request,
        CancellationToken cancellationToken
    )
    {
        using var con = await _dbConnectionFactory.CreateTelsaFenConnectionAsync();

        var production = await con.GetAsync<Data.RecipeProduction>(request.Id);

        // An unknown id yields null instead of an exception, so callers must check the result
        // before reading Steps.
        if (production is null)
        {
            return null;
        }

        var steps = await con.SelectAsync<Data.RecipeProductionStep>(s =>
            s.RecipeProductionId == request.Id
        );

        production.Steps = [.. steps.OrderBy(s => s.StepOrder).ThenBy(s => s.Id)];

        return production;
    }
}
