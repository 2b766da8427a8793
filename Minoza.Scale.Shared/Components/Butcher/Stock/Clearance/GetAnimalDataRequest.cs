/*
 * A request message that carries one barcode and is answered with a Dier, or null.
 */
using Slagerij.Core.Data.Models;

namespace Minoza.Scale.Shared.Components.Butcher.Stock.Clearance;

public record GetAnimalDataRequest(string Barcode) : IRequest<Dier?>;
