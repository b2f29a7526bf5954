using ApiSeldaBex.Entities;
using ApiSeldaBex.Entities.Configs;
using LauncherCoreLibrary.Attributes;
using Microsoft.EntityFrameworkCore;

namespace SeldaBex.Modules.GameTariffication.Services
{
    public class SessionsDatabase : DbContext
    {
        public DbSet<SessionData> Sessions { get; set; }
        protected override void OnConfiguring(DbContextOptionsBuilder optionsBuilder) => optionsBuilder.UseSqlite("Data Source=sessions.db");
    }
}
