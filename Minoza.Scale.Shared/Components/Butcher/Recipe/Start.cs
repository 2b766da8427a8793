/*
 * Starts a production run from a recipe. It checks the requested batch weight, reads the recipe
 * and its ordered steps, inserts a RecipeProduction with a per-day batch number, and then copies
 * each step into a RecipeProductionStep scaled to that weight. The run is inserted before its
 * steps because each step needs the generated run id. The run is updated once more at the end,
 * when the first step's id is known for ActiveStep. RecipeCalculator supplies the scaling, unit
 * conversion and duration rules.
 */
using Dommel;

namespace Minoza.Scale.Shared.Components.Butcher.Recipe;

public record StartProductionRequest(int RecipeId, decimal TotalWeight)
    : MediatR.IRequest<Data.RecipeProduction>;

public class StartProductionRequestHandler
    : MediatR.IRequestHandler<
        StartProductionRequest,
        Data.RecipeProduction
    >
{
    private readonly Infrastructure.IDbConnectionFactory _dbConnectionFactory;

    public StartProductionRequestHandler(
        Infrastructure.IDbConnectionFactory dbConnectionFactory
    )
    {
        _dbConnectionFactory = dbConnectionFactory;
    }

    public async Task<Data.RecipeProduction> Handle(
        StartProductionRequest request,
        CancellationToken cancellationToken
    )
    {
        // Zero or negative weight is rejected before any connection is opened, so nothing is
        // written.
        if (request.TotalWeight <= 0)
        {
            throw new ArgumentOutOfRangeException(
                nameof(request.TotalWeight),
                "Batch weight must be more than 0"
            );
        }

        using var con = await _dbConnectionFactory.CreateTelsaFenConnectionAsync();

        var recipe =
            await con.GetAsync<Data.Recipe>(request.RecipeId)
            ?? throw new Exception($"Recipe {request.RecipeId} not found");

        var recipeSteps = await con.SelectAsync<Data.RecipeStep>(s =>
            s.RecipeId == request.RecipeId
        );

        var orderedRecipeSteps = recipeSteps.OrderBy(s => s.StepOrder).ThenBy(s => s.Id).ToArray();

        // Computed once from all recipe steps, so every absolute weight step scales by the same
        // ratio; TargetKg shows a worked example.
        var baseBatchKg = RecipeCalculator.BaseBatchKg(orderedRecipeSteps);

        // One timestamp is shared by the run, its steps and the batch number, so they all fall on
        // the same local day.
        var now = DateTime.Now;

        var production = new Data.RecipeProduction
        {
            RecipeId = recipe.Id,
            DateCreated = now,
            TotalWeight = request.TotalWeight,
            Name = recipe.Name,
            BatchNumber = await NextBatchNumberAsync(con, now),
        };

        var productionId = await con.InsertAsync(production);

        production.Id = Convert.ToInt32(productionId);

        // Production steps are renumbered 1, 2, 3 in sorted order, so gaps or repeats in the
        // recipe's StepOrder do not carry over.
        var order = 1;

        foreach (Data.RecipeStep recipeStep in orderedRecipeSteps)
        {
            var productionStep = new Data.RecipeProductionStep
            {
                RecipeProductionId = production.Id,
                RecipeStepId = recipeStep.Id,
                StepOrder = order++,
                DateCreated = now,
                Name = recipeStep.Name,
                Description = recipeStep.Description,
                Type = recipeStep.StepType,
                Unit = recipeStep.Unit,
                Quantity = recipeStep.Quantity,
                Temperature = recipeStep.Temperature,
                Tolerance = recipeStep.Tolerance,
            };

            // Weight and percentage steps get a scaled target that is always stored in kilograms.
            // Time steps keep their quantity and also get a Time span. Any other type is copied
            // unchanged.
            if (RecipeCalculator.IsWeightStep(recipeStep.StepType))
            {
                productionStep.Quantity = RecipeCalculator.TargetKg(
                    recipeStep,
                    request.TotalWeight,
                    baseBatchKg
                );
                productionStep.Unit = Data.RecipeUnit.Kilogram;
            }
            else if (recipeStep.StepType == Data.StepType.Time)
            {
                productionStep.Time = RecipeCalculator.Duration(recipeStep);
            }

            var stepId = await con.InsertAsync(productionStep);

            productionStep.Id = Convert.ToInt32(stepId);

            production.Steps.Add(productionStep);
        }

        // For a recipe with no steps ActiveStep stays null; otherwise it points at the step
        // numbered 1, which only exists after the inserts above, hence the second write of the
        // run.
        production.ActiveStep = production.Steps.FirstOrDefault()?.Id;

        await con.UpdateAsync(production);

        return production;
    }

    private static async Task<string> NextBatchNumberAsync(
        System.Data.IDbConnection con,
        DateTime now
    )
    {
        // Counts runs created from local midnight up to, but not including, the next midnight. The
        // new run is not inserted yet, so it is not counted: with two runs already today the
        // number is the yyMMdd date followed by 03. The 00 format pads to two digits, so a
        // hundredth run gets three.
        var dayStart = now.Date;
        var dayEnd = dayStart.AddDays(1);

        var todaysProductions = await con.SelectAsync<Data.RecipeProduction>(p =>
            p.DateCreated >= dayStart && p.DateCreated < dayEnd
        );

        return $"{now:yyMMdd}{todaysProductions.Count() + 1:00}";
    }
}
