/*
 * An Entity Framework Core context whose four DbSets map the shared contract models to tables in
 * one SQLite file, with each inspection owning its details.
 */
using System.IO;
using DalreZa.Contracts.Models;
using Microsoft.EntityFrameworkCore;
using Xamarin.Essentials;

namespace DalreZa.Core.Data
{
    /// <summary>
    /// The offline database: checklists, their items and the inspection history, in SQLite in the
    /// app's data folder.
    /// </summary>
    public class MobileDbContext : DbContext
    {
        public DbSet<CheckList> CheckLists { get; set; }

        public DbSet<CheckListItem> CheckListItems { get; set; }

        public DbSet<HistoryInspection> HistoryInspections { get; set; }

        public DbSet<HistoryInspectionDetail> HistoryInspectionDetails { get; set; }

        protected override void OnConfiguring(DbContextOptionsBuilder optionsBuilder)
        {
            // Runs for every new context instance; the path joins the Xamarin.Essentials app data
            // folder with DalreZa.db.
            optionsBuilder.UseSqlite($"Filename={Path.Combine(FileSystem.AppDataDirectory, "DalreZa.db")}");
        }

        protected override void OnModelCreating(ModelBuilder modelBuilder)
        {
            // Deleting an inspection also deletes its details, which are linked through
            // HistoryInspectionId.
            modelBuilder.Entity<HistoryInspection>()
                .HasMany(e => e.Details)
                .WithOne(e => e.HistoryInspection)
                .HasForeignKey(e => e.HistoryInspectionId)
                .OnDelete(DeleteBehavior.Cascade);
        }
    }
}
