// Stand-in for LeoJHarris.FormsPlugin's EnhancedEntry: a Xamarin.Forms Entry whose return key is
// ReturnKeyType and which, when completed, moves the focus to NextEntry. EntryHeight (-1 = the
// default) becomes the HeightRequest. BorderWidth and TopBottomPadding are only kept: no renderer
// draws the border here. KeyBoardAction (the phone keyboard's own action key) is only kept: the
// host's Enter raises Completed, which the app also handles.
using System.Windows.Input;
using Xamarin.Forms;

namespace LeoJHarris.FormsPlugin.Abstractions
{
    public enum ReturnKeyTypes { Done, Next }

    public class EnhancedEntry : Entry
    {
        ReturnKeyTypes _returnKeyType;
        int _entryHeight = -1;

        public EnhancedEntry() => Completed += (s, e) => NextEntry?.Focus();

        public Entry NextEntry { get; set; }
        public ICommand KeyBoardAction { get; set; }
        public int BorderWidth { get; set; }
        public int TopBottomPadding { get; set; }

        public ReturnKeyTypes ReturnKeyType
        {
            get => _returnKeyType;
            set
            {
                _returnKeyType = value;
                ReturnType = value == ReturnKeyTypes.Next ? ReturnType.Next : ReturnType.Done;
            }
        }

        public int EntryHeight
        {
            get => _entryHeight;
            set
            {
                _entryHeight = value;
                HeightRequest = value;
            }
        }
    }
}
