/*
 * Defines plain data holders for database backup information: a backup path, a message, lists of
 * data and log size text, and backup file entries. There is also a database file description that
 * carries its size both as a number and as text.
 */
using System.Collections.Generic;
using System.Web;

namespace Com._welnoza.ClientWeb.Models
{
    public class DatabaseBackupModel
    {
        public string BackupPath { get; set; }
        public List<string> DataSize { get; set; }
        public List<string> LogSize { get; set; }
        public List<DatabaseBackupFile> Files { get; set; }

        public string Message { get; set; }

        /// <summary>
        /// Creates all three lists empty so callers can add items without null checks. BackupPath
        /// and Message stay null until they are set.
        /// </summary>
        public DatabaseBackupModel()
            : base()
        {
            Files = new List<DatabaseBackupFile>();
            DataSize = new List<string>();
            LogSize = new List<string>();
        }
    }

    public class DatabaseFile
    {
        public string FileName { get; set; }
        public string Name { get; set; }
        /// <summary>
        /// Size and SizeWithUnit are set independently, and nothing here keeps them consistent.
        /// </summary>
        public double Size { get; set; }
        public string SizeWithUnit { get; set; }
    }

    public class DatabaseBackupFile
    {
        public string FileName { get; set; }
        public string FileSize { get; set; }
        public string CreateTime { get; set; }
    }
}
