using SQLite;

namespace DalreZa.Core.Models
{
    /// <summary>
    /// The app version, kept in its own database by VersionService.
    /// </summary>
    public class VersionInfo
    {
        [PrimaryKey, AutoIncrement]
        public int Id { get; set; }

        public string Version { get; set; }
    }
}
