/*
 * Maps one row of the SQLite Customization table through sqlite-net attributes. Each row holds the
 * app's visual branding: colour strings, logo sizes, image bytes and a chatbot flag, keyed by
 * fileHash.
 */
using SQLite;

namespace PelneRix.Database.Models
{
    [Table("Customization")]
    public class CustomizationModel
    {
        /// <summary>
        /// As primary key, fileHash allows at most one stored customization per hash.
        /// </summary>
        [Column("fileHash"), PrimaryKey]
        public string fileHash { get; set; }

        /// <summary>
        /// Colours are kept as plain strings, and nothing here checks their format.
        /// </summary>
        [Column("primaryColor")]
        public string primaryColor { get; set; }
        [Column("primaryColorAccent")]
        public string primaryColorAccent { get; set; }
        [Column("primaryColorDarker")]
        public string primaryColorDarker { get; set; }
        [Column("screenBackgroundColor")]
        public string screenBackgroundColor { get; set; }
        [Column("secondaryAccentColor")]
        public string secondaryAccentColor { get; set; }
        [Column("secondaryAccentDarker")]
        public string secondaryAccentDarker { get; set; }
        [Column("secondaryColor")]
        public string secondaryColor { get; set; }
        [Column("textColorToPrimary")]
        public string textColorToPrimary { get; set; }
        [Column("textColorToSecondary")]
        public string textColorToSecondary { get; set; }
        [Column("dashboardLogoHeight")]
        public double dashboardLogoHeight { get; set; }
        [Column("dashboardLogoWidth")]
        public double dashboardLogoWidth { get; set; }
        [Column("mainMenuLogoWidth")]
        public double mainMenuLogoWidth { get; set; }
        [Column("mainMenuLogoHeight")]
        public double mainMenuLogoHeight { get; set; }
        /// <summary>
        /// Image data is stored as byte arrays inside the row itself.
        /// </summary>
        [Column("loginBackground")]
        public byte[] loginBackground { get; set; }
        [Column("logoBig")]
        public byte[] logoBig { get; set; }
        [Column("chatbotIcon")]
        public byte[] chatbotIcon { get; set; }
        [Column("chatbotEnabled")]
        public bool chatbotEnabled { get; set; }
    }
}
