/*
 * Holds an accessibility text; reads go through a virtual getter so subclasses can decorate the
 * stored value, while writes store it unchanged.
 */
namespace PelneRix.Utils
{
    public class AccessibilityTextList
    {
        protected string _accessibilitySelectedText;

        public virtual string getAccessibilitySelectedText() 
        {
            return this._accessibilitySelectedText;
        }

        public string accessibilitySelectedText
        {
            get { return this.getAccessibilitySelectedText(); }
            set { this._accessibilitySelectedText = value; }
        }
    }
}
