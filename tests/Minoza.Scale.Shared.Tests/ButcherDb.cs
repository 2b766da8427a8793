using Minoza.Scale.Data;
using Minoza.Scale.Shared.Infrastructure;
using MySqlConnector;
using Slagerij.Core.Data;
using SQLite;

namespace Minoza.Scale.Shared.Tests;

// A fresh butcher database on the MariaDB of .ci/mariadb.sh (SLAGERIJ_TEST_DB holds the server part), dropped at the end.
// The handlers get it through their IDbConnectionFactory, as the program hands it to them.
public sealed class ButcherDb : IDbConnectionFactory, IDisposable
{
    private readonly string _connectionString =
        (Environment.GetEnvironmentVariable("SLAGERIJ_TEST_DB") ?? "server=127.0.0.1;port=3307;user=root;password=;")
        + $"database=slagerij_test_{Guid.NewGuid():N};";

    public ButcherDb()
    {
        using var db = CreateButcherConnection();
        db.Database.EnsureCreated();
    }

    public MySqlContext CreateButcherConnection() => new(_connectionString);

    public void Dispose()
    {
        using var db = CreateButcherConnection();
        db.Database.EnsureDeleted();
    }

    public Task<SQLiteAsyncConnection> GetLocalDbAsync() => throw new NotSupportedException();
    public SQLiteConnection GetLocalDb() => throw new NotSupportedException();
    public Task<MySqlConnection> CreateTelsaFenConnectionAsync() => throw new NotSupportedException();
    public Task<MySqlConnection> CreateScaleManagerConnectionAsync() => throw new NotSupportedException();
}
