/*
 * MediatR request carrying a production step id, returning no value.
 */
using MediatR;

namespace Minoza.Scale.Shared.Components.Butcher.Recipe.Production.Sections;

public record SetRecipeTimer(int ProductionStepId) : IRequest;
