using System.Data.Entity;
using Npgsql;

namespace Practice1_Web.Models
{
    /// <summary>
    /// The shop's database, reached through the connection string of the same name.
    /// </summary>
    public class NorbedexEntities1 : DbContext
    {
        public NorbedexEntities1() : base("name=NorbedexEntities1") { }

        public DbSet<user> users { get; set; }
        public DbSet<Category> Categories { get; set; }
        public DbSet<item> items { get; set; }
        public DbSet<Sale> Sales { get; set; }
        public DbSet<Money> Moneys { get; set; }
        public DbSet<Load> Loads { get; set; }

        protected override void OnModelCreating(DbModelBuilder modelBuilder)
        {
            modelBuilder.Entity<item>().HasOptional(i => i.Category1).WithMany().HasForeignKey(i => i.Category);
        }
    }

    /// <summary>
    /// Registers the PostgreSQL provider in stubs/ for the context; the tables already exist.
    /// </summary>
    public class NorbedexConfiguration : DbConfiguration
    {
        public NorbedexConfiguration()
        {
            SetProviderServices("Npgsql", PostgresEF6.PostgresProviderServices.Instance);
            SetProviderFactory("Npgsql", NpgsqlFactory.Instance);
            SetDatabaseInitializer<NorbedexEntities1>(null);
        }
    }
}
