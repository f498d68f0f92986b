/*
 * Database First context for the application's four tables, configured from the Database1Entities6
 * connection string.
 */
namespace Transportation_System.Models
{
    using System.ComponentModel.DataAnnotations;
    using System.Data.Entity;
    using System.Data.Entity.Infrastructure;
    using System.ComponentModel.DataAnnotations.Schema;

    public class Database1Entities6 : DbContext
    {
        public Database1Entities6()
            : base("name=Database1Entities6")
        {
        }

        /// <summary>
        /// Throwing here stops the context from building a Code First model, so its mapping must
        /// come from the model metadata named in that connection string.
        /// </summary>
        protected override void OnModelCreating(DbModelBuilder modelBuilder)
        {
            throw new UnintentionalCodeFirstException();
        }

        public DbSet<admin> admins { get; set; }
        public DbSet<review> reviews { get; set; }
        public DbSet<signup> signups { get; set; }
        public DbSet<student> students { get; set; }
    }
}
