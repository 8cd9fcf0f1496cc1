/*
 * Maps the UserSettings SQLite table, one row per userId, recording whether biometric login is on.
 */
using SQLite;

namespace PelneRix.Database.Models
{
    [Table("UserSettings")]
    public class UserSettingsModel
    {
        [Column("userId"), PrimaryKey]
        public int userId { get; set; }
        [Column("biometricLoginEnabled")]
        public bool biometricLoginEnabled { get; set; }
    }
}
