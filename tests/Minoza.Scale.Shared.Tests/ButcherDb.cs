using Minoza.Scale.Data;
using Minoza.Scale.Shared.Infrastructure;
using MySqlConnector;
using Slagerij.Core.Data;
using SQLite;

namespace Minoza.Scale.Shared.Tests;

// A fresh butcher database on the MariaDB of .ci/mariadb.sh (SLAGERIJ_TEST_DB holds the server part), dropped at the end.
// The handlers get it through their IDbConnectionFactory, as the program hands it to them.
// Beside it a TelsaFen database with the recipe tables of stubs/TelsaFenDb/recipes.sql.
public sealed class ButcherDb : IDbConnectionFactory, IDisposable
{
    private static readonly string Server =
        Environment.GetEnvironmentVariable("SLAGERIJ_TEST_DB") ?? "server=127.0.0.1;port=3307;user=root;password=;";
    private readonly string _connectionString = Server + $"database=slagerij_test_{Guid.NewGuid():N};";
    private readonly string _telsaFenDatabase = $"telsafen_test_{Guid.NewGuid():N}";

    public ButcherDb()
    {
        using var db = CreateButcherConnection();
        db.Database.EnsureCreated();

        Execute(Server, $"CREATE DATABASE `{_telsaFenDatabase}`");
        Execute(Server + $"database={_telsaFenDatabase};", File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "recipes.sql")));
    }

    private static void Execute(string connectionString, string sql)
    {
        using var con = new MySqlConnection(connectionString);
        con.Open();
        using var command = new MySqlCommand(sql, con);
        command.ExecuteNonQuery();
    }

    public MySqlContext CreateButcherConnection() => new(_connectionString);

    public void Dispose()
    {
        using var db = CreateButcherConnection();
        db.Database.EnsureDeleted();
        Execute(Server, $"DROP DATABASE IF EXISTS `{_telsaFenDatabase}`");
    }

    public Task<SQLiteAsyncConnection> GetLocalDbAsync() => throw new NotSupportedException();
    // The weight factory reads the device settings from here; an empty table gives the simulator.
    public SQLiteConnection GetLocalDb()
    {
        var con = new SQLiteConnection(":memory:");
        con.CreateTable<DeviceSettings>();
        return con;
    }
    public Task<MySqlConnection> CreateTelsaFenConnectionAsync() => Task.FromResult(new MySqlConnection(Server + $"database={_telsaFenDatabase};"));
    public Task<MySqlConnection> CreateScaleManagerConnectionAsync() => throw new NotSupportedException();
}
