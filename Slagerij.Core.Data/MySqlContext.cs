/*
 * Defines the EF Core session for the MySQL database. It picks how the provider is configured,
 * sets composite keys, self-referencing product relations and JSON conversions, seeds reference
 * rows and exposes a DbSet for each entity. Built with a connection string, it sets up Pomelo's
 * MySQL provider itself in OnConfiguring; built with options, it uses those unless they arrive
 * unconfigured. OnModelCreating ends with Seed, so the seed rows rely on the keys configured
 * before it.
 */
using System;
using Microsoft.EntityFrameworkCore;
using Slagerij.Core.Data.Models;
using Slagerij.Core.Data.Extensions;
using System.Threading.Tasks;
using Pomelo.EntityFrameworkCore.MySql.Infrastructure;

namespace Slagerij.Core.Data
{
    public class MySqlContext : DbContext
    {
        /// <summary>
        /// Used only when the options constructor gets unconfigured options; both string
        /// constructors overwrite it.
        /// </summary>
        private readonly string _connectionString = "server=db-mysql.example;port=25060;database=minoza;user=<user>;password=<password>;characterset=utf8;Allow User Variables=true;";
        /// <summary>
        /// When false, OnConfiguring skips provider setup entirely.
        /// </summary>
        private readonly bool _disableMultipleConnections = true;

        /// <summary>
        /// Same as the two-argument form with the flag set to true.
        /// </summary>
        public MySqlContext(string connectionString)
            : this(connectionString, true)
        {
        }

        public MySqlContext(string connectionString, bool disableMultipleConnections)
        {
            _connectionString = connectionString;
            _disableMultipleConnections = disableMultipleConnections;
        }

        public MySqlContext(DbContextOptions<MySqlContext> options)
            : base(options)
        {
        }

        protected override void OnConfiguring(DbContextOptionsBuilder optionsBuilder)
        {

            // IsConfigured is true when the options passed in already set a provider, so those win
            // over the connection string field.
            if (_disableMultipleConnections && !optionsBuilder.IsConfigured)
            {
                // The server version is given rather than detected. EnableRetryOnFailure retries
                // transient failures; while it is active, manual transactions must run inside the
                // execution strategy or EF Core throws.
                optionsBuilder.UseMySql(_connectionString, new MySqlServerVersion(new Version(8, 0, 25)), mysqlOptions =>
                {
                    mysqlOptions.EnableRetryOnFailure();
                })
                .EnableSensitiveDataLogging(false);
            }
        }

        protected override void OnModelCreating(ModelBuilder modelBuilder)
        {
            // Join and relation entities have no single Id, so each gets a composite key; storing
            // the same batch and farmer pair twice breaks that key.
            modelBuilder.Entity<BatchBoer>().HasKey(i => new { i.BatchId, i.BoerId });
            modelBuilder.Entity<ProductEenheid>().HasKey(i => new { i.ProductId, i.EenheidId });
            modelBuilder.Entity<ProductGroepProduct>().HasKey(i => new { i.ProductId, i.ProductgroepId });
            modelBuilder.Entity<ProductRelation>().HasKey(i => new { i.ParentProductId, i.ChildProductId });

            // ProducsAsChild: the relations whose children this product makes; ProductAsParent: those of its parents
            modelBuilder.Entity<ProductRelation>()
                .HasOne(i => i.ParentProduct)
                .WithMany(i => i.ProducsAsChild)
                .HasForeignKey(i => i.ParentProductId);
            // Both ProductRelation navigations point at Product, so EF Core cannot pair them by
            // convention; naming each foreign key explicitly removes the ambiguity.
            modelBuilder.Entity<ProductRelation>()
                .HasOne(i => i.ChildProduct)
                .WithMany(i => i.ProductAsParent)
                .HasForeignKey(i => i.ChildProductId);

            // EF Core cannot store these dictionary and metadata properties as plain columns, so
            // each goes through HasJsonConversion from Slagerij.Core.Data.Extensions.
            modelBuilder.Entity<Alert>().Property(i => i.Data).HasJsonConversion();
            modelBuilder.Entity<BackgroundTaskItem>().Property(i => i.Data).HasJsonConversion();
            modelBuilder.Entity<Product>().Property(i => i.MetaData).HasJsonConversion();

            // Runs last, so the seed rows are checked against the keys and relationships
            // configured above.
            modelBuilder.Seed();
        }

        // Create table in db per Prop
        public DbSet<Klant> Klanten { get; set; }
        /// <summary>
        /// Entities without a [Table] attribute, such as Alert, MailStatus and Bericht, take the
        /// table name of their DbSet property here.
        /// </summary>
        public DbSet<Order> Order { get; set; }
        public DbSet<Btw> Btw { get; set; }
        public DbSet<OrderRegel> OrderRegel { get; set; }
        public DbSet<Eenheid> Eenheid { get; set; }
        public DbSet<Product> Product { get; set; }
        public DbSet<Pakbon> Pakbon { get; set; }
        public DbSet<PakbonRegel> PakbonRegel { get; set; }
        public DbSet<Gebruiker> Gebruiker { get; set; }
        public DbSet<Factuur> Factuur { get; set; }
        public DbSet<Settings> Settings { get; set; }
        public DbSet<Boer> Boer { get; set; }
        public DbSet<ProductGroep> ProductGroep { get; set; }
        public DbSet<Dier> Dier { get; set; }
        public DbSet<Ras> Ras { get; set; }
        public DbSet<ProductGroepProduct> ProductGroepProducten { get; set; }
        public DbSet<ProductEenheid> ProductEenheid { get; set; }
        public DbSet<Batch> Batch { get; set; }
        public DbSet<BatchBoer> BatchBoer { get; set; }
        public DbSet<ProductRelation> ProductRelations { get; set; }        
        public DbSet<Voorraad> Voorrraad { get; set; }
        public DbSet<Bestellijst> Bestellijst { get; set; }
        public DbSet<BestelLijstRegel> BestellijstRegels { get; set; }
        public DbSet<DierSoort> DierSoorten { get; set; }
        public DbSet<Grootboek> Grootboeken { get; set; }
        public DbSet<ProductMutatie> ProductMutaties { get; set; }
        public DbSet<Bericht> Berichten { get; set; }
        public DbSet<Bedrijfsgegevens> Bedrijfsgegevens { get; set; }
        public DbSet<Betaling> Betalingen { get; set; }
        public DbSet<Verzendlabel> VerzendLabels { get; set; }
        public DbSet<VerzendlabelStatus> VerzendLabelStatussen { get; set; }
        public DbSet<MailStatus> MailStatus { get; set; }
        public DbSet<PushSubscription> PushSubscriptions { get; set; }
        public DbSet<Melding> Meldingen { get; set; }
        public DbSet<Leverancier> Leveranciers { get; set; }
        public DbSet<Alert> Alert { get; set; }
        public DbSet<BackgroundTask> BackgroundTasks { get; set; }
        public DbSet<BackgroundTaskItem> BackgroundTaskRows { get; set; }
        public DbSet<VerzendBulk> VerzendBulks { get; set; }
        public DbSet<User> Users { get; set; }
        public DbSet<RefreshToken> RefreshTokens { get; set; }
        public DbSet<VoorraadHerkomst> VoorraadHerkomst { get; set; }
        public DbSet<Levering> Leveringen { get; set; }
        public DbSet<LeveringRegel> LeveringRegels { get; set; }
        public DbSet<LeverancierArtikel> LeverancierArtikelen { get; set; }

        public Task SingleOrDefaulAsync { get; set; }
    }
}
