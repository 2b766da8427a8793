using Microsoft.EntityFrameworkCore.Infrastructure;

namespace Slagerij.Core.Data.Migrations
{
    public partial class AddBulkShipments : Microsoft.EntityFrameworkCore.Migrations.Migration
    {
        public AddBulkShipments()
        {
        }
    }
}
