/*
 * Maps the VirtualClockInOutUserConfig SQLite table: per-user clock-in settings keyed by userId,
 * with employee and device ids, a face-recognition flag and names.
 */
using SQLite;

namespace PelneRix.Database.Models
{
    [Table("VirtualClockInOutUserConfig")]
    public class VirtualClockInOutUserConfigModel
    {
        [Column("userId"), PrimaryKey]
        public int userId { get; set; }
        [Column("employeeId")]
        public int employeeId { get; set; }
        [Column("deviceId")]
        public int deviceId { get; set; }
        [Column("useFaceRecognition")]
        public bool useFaceRecognition { get; set; }
        /// <summary>
        /// New instances start with empty strings rather than null for both names.
        /// </summary>
        [Column("userName")]
        public string userName { get; set; } = "";
        [Column("employeeName")]
        public string employeeName { get; set; } = "";
    }
}
