using System;
using SQLite;

namespace PelneRix.Database.Models
{
    /// <summary>
    /// Clock-in entries queued offline, each carrying the credentials, time, location and photo
    /// needed to send it later.
    /// </summary>
    [Table("TimesheetEntries")]
    public class TimesheetEntryModel
    {
        /// <summary>
        /// Nullable so a new entry can be inserted without an id and get one from SQLite's
        /// autoincrement.
        /// </summary>
        [Column("id"), PrimaryKey, AutoIncrement]
        public int? id { get; set; }
        [Column("deviceId")]
        public int deviceId { get; set; }
        [Column("employeeId")]
        public int employeeId { get; set; }
        [Column("userName")]
        public string userName { get; set; }
        /// <summary>
        /// Kept in SecureStorage under the entry's id (TimesheetEntrySqLite), so it can be submitted
        /// later without asking the user again; the column stays empty.
        /// </summary>
        [Column("userPassword")]
        public string userPassword { get; set; }
        [Column("entryDateTime")]
        public DateTime entryDateTime { get; set; }
        [Column("latitude")]
        public double latitude { get; set; }
        [Column("longitude")]
        public double longitude { get; set; }
        [Column("picture")]
        public byte[] picture { get; set; }
        [Column("badge")]
        public string badge { get; set; }
        [Column("useSSO")]
        public bool useSSO { get; set; }
    }
}
