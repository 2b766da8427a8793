/*
 * Defines request records for production steps: setting a production's active step, saving an
 * updated step, and completing a step with an optional weight in kilograms.
 */
using Minoza.Scale.Data;
using Minoza.Scale.Shared.Infrastructure;
using MediatR;
using Unit = MediatR.Unit;
using Dommel;

namespace Minoza.Scale.Shared.Components.Butcher.Recipe.Production;

public record SetActiveProductionStep(int RecipeProductionId, int ActiveProductionStep): IRequest<Unit>;

public record UpdateRecipeProductionStep(RecipeProductionStep ProductionStep): IRequest<RecipeProductionStep>;

public record CompleteProductionStep(int ProductionStepId, decimal? WeighedKg): IRequest<Unit>;
