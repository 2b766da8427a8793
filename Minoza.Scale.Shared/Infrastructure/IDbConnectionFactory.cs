/*
 * Declares a factory for database handles: a MySqlContext, the local SQLite database in both async
 * and synchronous forms, and two distinct MySQL connections returned asynchronously.
 */
using Slagerij.Core.Data;
using SQLite;
using MySqlConnector;
using Minoza.Scale.Data;
using System.Threading.Tasks;

namespace Minoza.Scale.Shared.Infrastructure
{
    public interface IDbConnectionFactory
    {
        MySqlContext CreateButcherConnection();
        Task<SQLiteAsyncConnection> GetLocalDbAsync();
        SQLiteConnection GetLocalDb();
        Task<MySqlConnection> CreateTelsaFenConnectionAsync();
        Task<MySqlConnection> CreateScaleManagerConnectionAsync();
    }
}
