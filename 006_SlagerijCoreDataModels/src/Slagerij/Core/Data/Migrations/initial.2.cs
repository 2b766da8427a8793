using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Metadata;
using Microsoft.EntityFrameworkCore.Migrations;

namespace Slagerij.Core.Data.Migrations
{
    [DbContext(typeof(MySqlContext))]
    [Migration("20200628151712_initial")]
    public partial class initial : Migration
    {
    }
}
