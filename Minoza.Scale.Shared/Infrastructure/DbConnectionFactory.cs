/*
 * Hands out connections to a local SQLite database shared by the device and to three MySQL
 * databases. Every path or connection string comes from an environment variable, with a value in
 * code as the fallback, and the MySQL strings are read again on each call. Local connections are
 * returned only after the table schema has been created once for that database path in this
 * process. The two MySqlConnection methods return connections that are not yet opened.
 */
using System;
using System.Threading.Tasks;
using Minoza.Scale.Data;
using MySqlConnector;
using SQLite;
using Slagerij.Core.Data;

namespace Minoza.Scale.Shared.Infrastructure
{
    public class DbConnectionFactory : IDbConnectionFactory
    {
        // One shared SQLite database for the whole device.
        // Each connection is a setting (environment variable) with the code's value as default.
        private readonly string LocalDatabasePath = Setting("SHOP_DB_PATH", @"C:/ScaleApp/data.db");
        /// <summary>
        /// Static, so every factory instance shares one record of which database paths already have
        /// their tables.
        /// </summary>
        private static readonly object SchemaLock = new();
        private static readonly HashSet<string> SchemaCreated = new();

        public DbConnectionFactory()
        {
            // Creates the database folder up front, since SQLite will not create missing
            // directories; a relative path resolves against the current directory.
            Directory.CreateDirectory(Path.GetDirectoryName(Path.GetFullPath(LocalDatabasePath))!);
        }

        /// <summary>
        /// An empty variable counts as unset, so the code value is used.
        /// </summary>
        private static string Setting(string name, string codeValue) =>
            Environment.GetEnvironmentVariable(name) is { Length: > 0 } value ? value : codeValue;

        /// <summary>
        /// Connection to the butcher database.
        ///
        ///
        /// </summary>
        public MySqlContext CreateButcherConnection()
        {
            var connectionString = Setting("SLAGERIJ_DB", "server=db.scale-data.example;port=25060;database=minoza;user=scale_user;password=<password>;SslMode=VerifyFull");
            return new MySqlContext(connectionString);
        }      
        
        /// <summary>
        /// Connection to the database of telsafen.
        ///
        /// Do not change these connection settings!
        /// 
        /// </summary>
        public async Task<MySqlConnection> CreateTelsaFenConnectionAsync()
        {
            var connectionString = Setting("TELSAFEN_DB", "server=203.0.113.10;database=caspos;user=office_user;password=<password>");
            // Wrapped in a completed task; nothing here opens the connection.
            return await Task.FromResult(new MySqlConnection(connectionString));
        }
        
        /// <summary>
        /// Connection to the database of scale manager.
        ///
        /// Do not change these connection settings!
        /// 
        /// </summary>
        public async Task<MySqlConnection> CreateScaleManagerConnectionAsync()
        {
            var connectionString = Setting("SCALEMANAGER_DB", "server=db.scale-data.example;port=25060;database=scales;user=scale_user;password=<password>;SslMode=VerifyFull");
            return await Task.FromResult(new MySqlConnection(connectionString));
        }

        public Task<SQLiteAsyncConnection> GetLocalDbAsync()
        {
            EnsureSchema();
            return Task.FromResult(new SQLiteAsyncConnection(LocalDatabasePath));
        }

        public SQLiteConnection GetLocalDb()
        {
            EnsureSchema();
            return new SQLiteConnection(LocalDatabasePath);
        }

        private void EnsureSchema()
        {
            lock (SchemaLock)
            {
                // Checked inside the lock, so two first calls at the same time cannot both create
                // the tables.
                if (SchemaCreated.Contains(LocalDatabasePath)) return;

                using var schemaDb = new SQLiteConnection(LocalDatabasePath);
                schemaDb.CreateTable<Department>();
                schemaDb.CreateTable<LabelItem>();
                schemaDb.CreateTable<Label>();
                schemaDb.CreateTable<ProductGroup>();
                schemaDb.CreateTable<Product>();
                schemaDb.CreateTable<ScalePromotion>();
                schemaDb.CreateTable<DeviceSettings>();
                schemaDb.CreateTable<Appointment>();
                schemaDb.CreateTable<Device>();

                // Marked only after every table was created; if one CreateTable throws, the path
                // stays unmarked and the next call tries again.
                SchemaCreated.Add(LocalDatabasePath);
            }
        }
    }
}
