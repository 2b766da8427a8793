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
        private const string LocalDatabasePath = @"C:/ScaleApp/data.db";
        private static readonly object SchemaLock = new();
        private static volatile bool _schemaCreated;

        public DbConnectionFactory()
        {
        
        }

        /// <summary>
        /// Connection to the butcher database.
        ///
        ///
        /// </summary>
        public MySqlContext CreateButcherConnection()
        {
            const string connectionString = "server=db.scale-data.example;port=25060;database=minoza;user=scale_user;password=<password>;SslMode=VerifyFull";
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
            const string connectionString = "server=203.0.113.10;database=caspos;user=office_user;password=<password>";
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
            const string connectionString = "server=db.scale-data.example;port=25060;database=scales;user=scale_user;password=<password>;SslMode=VerifyFull";
            return await Task.FromResult(new MySqlConnection(connectionString));
        }

        public Task<SQLiteAsyncConnection> GetLocalDbAsync()
        {
            EnsureSchema();
            var localDb = new SQLiteAsyncConnection(LocalDatabasePath);
            return Task.FromResult(localDb);
        }

        public SQLiteConnection GetLocalDb()
        {
            EnsureSchema();
            return new SQLiteConnection(LocalDatabasePath);
        }

        private static void EnsureSchema()
        {
            if (_schemaCreated) return;

            lock (SchemaLock)
            {
                if (_schemaCreated) return;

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

                _schemaCreated = true;
            }
        }
    }
}
