// Stand-in for Syncfusion's SfExpander: a StackLayout of Header and Content where a tap on the Header
// toggles IsExpanded; Content is visible only while expanded, and each change raises Expanded or Collapsed.
using System;
using Xamarin.Forms;

namespace Syncfusion.XForms.Expander
{
    public enum IconPosition { None }

    public class ExpandedAndCollapsedEventArgs : EventArgs { }

    public class SfExpander : StackLayout
    {
        readonly TapGestureRecognizer tap;
        View header, content;
        bool expanded;

        public SfExpander()
        {
            Spacing = 0;
            tap = new TapGestureRecognizer { Command = new Command(() => IsExpanded = !IsExpanded) };
        }

        public View Header
        {
            get => header;
            set
            {
                if (header != null) { Children.Remove(header); header.GestureRecognizers.Remove(tap); }
                header = value;
                header.GestureRecognizers.Add(tap);
                Children.Insert(0, header);
            }
        }

        public View Content
        {
            get => content;
            set
            {
                if (content != null) Children.Remove(content);
                content = value;
                content.IsVisible = expanded;
                Children.Add(content);
            }
        }

        public bool IsExpanded
        {
            get => expanded;
            set
            {
                if (expanded == value) return;
                expanded = value;
                if (content != null) content.IsVisible = value;
                (value ? Expanded : Collapsed)?.Invoke(this, new ExpandedAndCollapsedEventArgs());
            }
        }

        /// <summary>
        /// No expand icon is drawn, so HeaderIconPosition and IconColor are only held. Syncfusion's
        /// expander shows a header icon placed and coloured by them.
        /// </summary>
        public IconPosition HeaderIconPosition { get; set; }
        public Color IconColor { get; set; }
        public event EventHandler<ExpandedAndCollapsedEventArgs> Expanded;
        public event EventHandler<ExpandedAndCollapsedEventArgs> Collapsed;
    }
}
