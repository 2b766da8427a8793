/*
 * MediatR handlers that change the state of a recipe production run and its steps in the database
 * through Dommel. Each handler opens its own connection from the injected factory, and no
 * transaction spans more than one statement. Most handlers load a row by id, change it in memory
 * and write it back, and they do nothing when the row is missing. The four step requests share one
 * load-modify-save helper that takes the change as a delegate. Finishing and aborting work on the
 * production row itself.
 */
using Dommel;

using Minoza.Scale.Data;

using MediatR;
using Unit = MediatR.Unit;
using MySqlConnector;
using System.Data.Common;

using System.Linq.Expressions;
using Minoza.Scale.Shared.Infrastructure;

namespace Minoza.Scale.Shared.Components.Butcher.Recipe.Production;

/// <summary>
/// Reopening only clears DateCompleted, so StartTime and RecipeQuantity keep their values.
/// </summary>
public record ReopenProductionStep(
    int ProductionStepId
) : IRequest<Unit>;

/// <summary>
/// Resetting only clears StartTime and leaves the step's completion as it is.
/// </summary>
public record ResetRecipeTimer(
    int ProductionStepId
) : IRequest<Unit>;

/// <summary>
/// Finishing stamps DateFinished once, so later requests keep the first time.
/// </summary>
public record FinishProduction(
    int RecipeProductionId
) : IRequest<Unit>;

public record AbortProduction(
    int RecipeProductionId
) : IRequest<Unit>;

/// <summary>
/// Stores the requested step as the run's ActiveStep. An unknown run id changes nothing.
/// </summary>
public class SetActiveProductionStepHandler : IRequestHandler<SetActiveProductionStep, Unit>
{
    private readonly IDbConnectionFactory _dbConnectionFactory;

    public SetActiveProductionStepHandler(IDbConnectionFactory dbConnectionFactory)
    {
        _dbConnectionFactory = dbConnectionFactory;
    }

    public async Task<Unit> Handle(SetActiveProductionStep request, CancellationToken cancellationToken)
    {
        using var con = await _dbConnectionFactory.CreateTelsaFenConnectionAsync();
        
        // FirstOrDefaultAsync returns null when no row matches the predicate, which is why the
        // null check follows.
        var recipeProduction = await con.FirstOrDefaultAsync<RecipeProduction>(rp => rp.Id == request.RecipeProductionId);
        
        if(recipeProduction is null) return Unit.Value;
        
        recipeProduction.ActiveStep = request.ActiveProductionStep;
        
        await con.UpdateAsync(recipeProduction);
        
        return Unit.Value;
    }
}

/// <summary>
/// Writes the whole step object the caller supplies without reading the row first, so every mapped
/// column takes the caller's values, and then returns that same object.
/// </summary>
public class UpdateRecipeProductionStepHandler : IRequestHandler<UpdateRecipeProductionStep, RecipeProductionStep>
{
    private readonly IDbConnectionFactory _dbConnectionFactory;

    public UpdateRecipeProductionStepHandler(IDbConnectionFactory dbConnectionFactory)
    {
        _dbConnectionFactory = dbConnectionFactory;
    }

    public async Task<RecipeProductionStep> Handle(UpdateRecipeProductionStep request, CancellationToken cancellationToken)
    {
        using var con = await _dbConnectionFactory.CreateTelsaFenConnectionAsync();
        
        await con.UpdateAsync(request.ProductionStep);
        
        return request.ProductionStep;
    }
}

/// <summary>
/// One class serves six request types, and the four step requests differ only in the delegate they
/// pass to UpdateStepAsync.
/// </summary>
public class ProductionStepHandlers : IRequestHandler<CompleteProductionStep, Unit>, IRequestHandler<ReopenProductionStep, Unit>, IRequestHandler<ResetRecipeTimer, Unit>, IRequestHandler<FinishProduction, Unit>, IRequestHandler<AbortProduction, Unit>, IRequestHandler<Sections.SetRecipeTimer, Unit>
{
    private readonly IDbConnectionFactory _dbConnectionFactory;

    public ProductionStepHandlers(IDbConnectionFactory dbConnectionFactory)
    {
        _dbConnectionFactory = dbConnectionFactory;
    }

    public Task<Unit> Handle(CompleteProductionStep request, CancellationToken cancellationToken)
    {
        return UpdateStepAsync(request.ProductionStepId, step =>
        {
            step.DateCompleted = DateTime.Now;

            // WeighedKg is optional. When it is null the planned RecipeQuantity stays, and
            // otherwise the weighed amount replaces it, so 2.5 kg weighed overwrites 3 kg planned.
            if (request.WeighedKg != null) step.RecipeQuantity = request.WeighedKg.Value;
        });
    }

    public Task<Unit> Handle(ReopenProductionStep request, CancellationToken cancellationToken)
    {
        return UpdateStepAsync(request.ProductionStepId, step =>
        {
            step.DateCompleted = null;
        });
    }

    public Task<Unit> Handle(ResetRecipeTimer request, CancellationToken cancellationToken)
    {
        return UpdateStepAsync(request.ProductionStepId, step =>
        {
            step.StartTime = null;
        });
    }

    public Task<Unit> Handle(Sections.SetRecipeTimer request, CancellationToken cancellationToken)
    {
        return UpdateStepAsync(request.ProductionStepId, step =>
        {
            step.StartTime = DateTime.Now;
        });
    }

    public async Task<Unit> Handle(FinishProduction request, CancellationToken cancellationToken)
    {
        using var con = await _dbConnectionFactory.CreateTelsaFenConnectionAsync();
        
        var rp = await con.GetAsync<RecipeProduction>(request.RecipeProductionId);
        
        if(rp != null)
        {
            // This check makes finishing repeatable without effect: a second request does not move
            // DateFinished.
            if(rp.DateFinished is null)
            {
                rp.DateFinished = DateTime.Now;
                
                await con.UpdateAsync(rp);
            }
        }
        return Unit.Value;
    }

    // An aborted run is not kept as finished: it is removed with its steps.
    public async Task<Unit> Handle(AbortProduction request, CancellationToken cancellationToken)
    {
        using var con = await _dbConnectionFactory.CreateTelsaFenConnectionAsync();

        // Steps are deleted before the run so no step is left pointing at a removed run. The two
        // deletes are separate statements, and an unknown id deletes nothing.
        await con.DeleteMultipleAsync<RecipeProductionStep>(s => s.RecipeProductionId == request.RecipeProductionId);
        await con.DeleteMultipleAsync<RecipeProduction>(rp => rp.Id == request.RecipeProductionId);
        return Unit.Value;
    }

    /// <summary>
    /// Loads the step by primary key, applies the caller's change in memory and writes all columns
    /// back. An unknown id returns Unit.Value without writing.
    /// </summary>
    private async Task<Unit> UpdateStepAsync(int productionStepId, Action<RecipeProductionStep> update)
    {
        using var con = await _dbConnectionFactory.CreateTelsaFenConnectionAsync();
        
        var step = await con.GetAsync<RecipeProductionStep>(productionStepId);
        
        if(step != null)
        {
            // The delegate runs before UpdateAsync so the saved row carries the change.
            update(step);

            await con.UpdateAsync(step);
        }
        return Unit.Value;
    }
}
