using ApiSeldaBex.Entities;
using ApiSeldaBex.Entities.Configs;
using LauncherCoreLibrary.Attributes;
using Microsoft.EntityFrameworkCore;

namespace SeldaBex.Modules.GameTariffication.Services
{
    /// <summary>
    /// EF Core context over a local SQLite file; each instance is its own context, and the grid
    /// opens short-lived ones beside the shared one.
    /// </summary>
    public class SessionsDatabase : DbContext
    {
        public DbSet<SessionData> Sessions { get; set; }

        /// <summary>
        /// Creates the database and its schema when missing, before anyone reads the sessions.
        /// </summary>
        public SessionsDatabase() => Database.EnsureCreated();

        /// <summary>
        /// The relative path resolves against the process working directory.
        /// </summary>
        protected override void OnConfiguring(DbContextOptionsBuilder optionsBuilder) => optionsBuilder.UseSqlite("Data Source=sessions.db");
    }
}
