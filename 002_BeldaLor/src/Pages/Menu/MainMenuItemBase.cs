/*
 * Base for menu entries, holding a title, a default icon string and abstract enabled and visible
 * flags.
 */
namespace BeldaLor.Pages.Menu
{
    public abstract class MainMenuItemBase
    {
        public string title { get; set; }
        public string icon { get; set; } = "\uF059";
        public abstract bool enabled { get; set; }
        public abstract bool visible { get; set; }
    }
}
