/*
 * Answers the customer screen's request for the promotions and the department record that belong
 * to this scale's configured department, as found in the first device settings row of the local
 * database.
 */
using Minoza.Scale.Data;
using Minoza.Scale.Shared.Infrastructure;
using MediatR;
using System.Threading;
using System.Threading.Tasks;

namespace Minoza.Scale.Shared.Components.CustomerScreen
{
    public record GetPromotionsRequest : IRequest<GetPromotionsResponse>;

    public class GetPromotionsResponse
    {
        /// <summary>
        /// These defaults keep both properties non-null when a response is built without setting
        /// them.
        /// </summary>
        public Department Scale { get; set; } = new Department();
        public ScalePromotion[] Promotions { get; set; } = System.Array.Empty<ScalePromotion>();
    }

    public class GetPromotionsRequestHandler : IRequestHandler<GetPromotionsRequest, GetPromotionsResponse>
    {
        private readonly IDbConnectionFactory _dbConnectionFactory;

        public GetPromotionsRequestHandler(IDbConnectionFactory dbConnectionFactory)
        {
            _dbConnectionFactory = dbConnectionFactory;
        }

        public async Task<GetPromotionsResponse> Handle(GetPromotionsRequest request, CancellationToken cancellationToken)
        {
            var con = await _dbConnectionFactory.GetLocalDbAsync();
            var settings = await con.Table<DeviceSettings>().FirstOrDefaultAsync();

            var promotionCollection = con.Table<ScalePromotion>();
            var departmentCollection = con.Table<Department>();
            // Both queries filter on settings.ScaleDepartment. FirstOrDefaultAsync returns null
            // when no department matches, and that null replaces the default Department instance,
            // while no matching promotions gives an empty array.
            return new GetPromotionsResponse
            {
                Promotions = await promotionCollection.Where(i => i.DepartmentId == settings.ScaleDepartment).ToArrayAsync(),
                Scale = await departmentCollection.Where(i => i.Id == settings.ScaleDepartment).FirstOrDefaultAsync()
            };
        }
    }
}
