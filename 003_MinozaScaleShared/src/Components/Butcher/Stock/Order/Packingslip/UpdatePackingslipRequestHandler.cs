using MediatR;
using Microsoft.EntityFrameworkCore;
using Slagerij.Core.Data;
using Slagerij.Core.Data.Models;
using Minoza.Scale.Shared.Infrastructure;

namespace Minoza.Scale.Shared.Components.Butcher.Stock.Order.Packingslip
{
    public partial class UpdatePackingslipRequestHandler : IRequestHandler<UpdatePackingslipRequest>
    {
        private readonly IDbConnectionFactory _dbConnectionFactory;

        public UpdatePackingslipRequestHandler(IDbConnectionFactory dbConnectionFactory) {
            _dbConnectionFactory = dbConnectionFactory;
        }
    }
}
