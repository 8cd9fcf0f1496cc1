// Stand-in for the phone's screen: the page in front as text (its type and title, toolbar, tabs or menu
// button, the visible labels, entries and editors with their names, buttons, switches, pickers, date
// and time pickers, list items drawn through their templates and numbered, and the alert, action sheet
// or prompt on top), and which element a name (x:Name), an AutomationId or a visible text points at.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Rg.Plugins.Popup.Pages;
using Syncfusion.ListView.XForms;
using Xamarin.Forms;
using Xamarin.Forms.Internals;

namespace BeldaLor.Host
{
    public class ScreenText
    {
        public readonly List<string> Lines = new List<string>();
        public readonly List<Element> Shown = new List<Element>();
        public readonly List<Page> Chain = new List<Page>();
        public readonly List<(SfListView list, List<View> items)> Lists = new List<(SfListView, List<View>)>();
        readonly Dictionary<Element, string> names = new Dictionary<Element, string>();
        readonly Assembly appAssembly;

        // The pages the user has in front, for Appearing/Disappearing: the top modal page (and what is under a
        // popup), down through the current page of each container and both sides of a flyout page.
        public static List<Page> Displayed(Application app)
        {
            var lPages = new List<Page>();
            void Add(Page p)
            {
                if (p == null) return;
                lPages.Add(p);
                if (p is FlyoutPage f) { Add(f.Flyout); Add(f.Detail); }
                else Add((p as IPageContainer<Page>)?.CurrentPage);
            }
            bool lUnder = true;
            foreach (Page lModal in app.NavigationProxy.ModalStack.Reverse())
                if (lUnder) { Add(lModal); lUnder = lModal is PopupPage; }
            if (lUnder) Add(app.MainPage);
            return lPages;
        }

        public ScreenText(Application app, IEnumerable<object> dialogs, IEnumerable<string> notes)
        {
            appAssembly = app.GetType().Assembly;
            Lines.AddRange(notes);
            for (Page p = app.NavigationProxy.ModalStack.LastOrDefault() ?? app.MainPage; p != null;
                 p = p is FlyoutPage f ? (f.IsPresented ? f.Flyout : f.Detail) : (p as IPageContainer<Page>)?.CurrentPage)
                Chain.Add(p);
            if (Chain.Count == 0) { Lines.Add("== (no page)"); return; }
            Page lFront = Chain[Chain.Count - 1];
            Lines.Add($"== {lFront.GetType().Name} \"{lFront.Title}\"" + (Chain.Any(p => p.IsBusy) ? " (busy)" : ""));
            var lBar = Chain.OfType<FlyoutPage>().Where(f => !f.IsPresented).Select(f => "[menu]")
                .Concat(Chain.SelectMany(p => p.ToolbarItems).Select(t => $"[{t.Text}]")).ToList();
            if (lBar.Count > 0) Lines.Add("toolbar: " + string.Join(" ", lBar));
            foreach (TabbedPage lTabs in Chain.OfType<TabbedPage>())
                Lines.Add("tabs: " + string.Join(" ", lTabs.Children.Select(c => $"[{c.Title}]" + (c == lTabs.CurrentPage ? "*" : ""))));
            if (NavigationPage.GetTitleView(lFront) is View lTitleView) Walk(lTitleView, 0, null);
            Walk(lFront, 0, null);
            foreach (object d in dialogs)
                Lines.Add(d switch
                {
                    AlertArguments a => $"-- alert: {a.Title} / {a.Message}  " + Buttons(a.Accept, a.Cancel),
                    ActionSheetArguments s => $"-- choose: {s.Title}  " + Buttons(s.Buttons.Concat(new[] { s.Destruction, s.Cancel }).ToArray()),
                    PromptArguments r => $"-- prompt: {r.Title} / {r.Message} \"{r.InitialValue}\" ({r.Placeholder})  " + Buttons(r.Accept, r.Cancel),
                    _ => d.ToString(),
                });
        }

        static string Buttons(params string[] texts) => string.Join(" ", texts.Where(t => t != null).Select(t => $"[{t}]"));
        static string Flat(string text) => (text ?? "").Trim().Replace("\r\n", " / ").Replace("\n", " / ");
        static bool Tappable(View v) => v.GestureRecognizers.OfType<TapGestureRecognizer>().Any();
        // A named frame around one tappable view (the board's chatbot icon) is that view's name.
        static bool HoldsOneTappable(View v) => v is Layout && ((IElementController)v).LogicalChildren is var c && c.Count == 1 && c[0] is View lIn && (Tappable(lIn) || HoldsOneTappable(lIn));

        public string NameOf(Element e) => names.TryGetValue(e, out string n) ? n : e.StyleId ?? e.AutomationId;

        // What the user can read on the element, to point at it.
        public static string TextOf(Element e) => e switch
        {
            Label l => Flat(l.FormattedText?.ToString() ?? l.Text),
            Button b => Flat(b.Text),
            Entry en => en.Placeholder,
            Editor ed => ed.Placeholder,
            SearchBar sb => sb.Placeholder,
            Picker p => p.Title,
            RadioButton r => r.Content?.ToString(),
            _ => null,
        };

        // "N.TARGET": TARGET inside item N of a list. An element shown without a name is also pointed at by
        // the kind the screen prints for it: entry, editor, (tap), or its type (an input or picker: SfComboBox).
        public bool Matches(Element e, string target)
        {
            int lDot = target.IndexOf('.');
            if (lDot > 0 && int.TryParse(target.Substring(0, lDot), out int n))
                return Lists.Any(l => n >= 1 && n <= l.items.Count && Within(e, l.items[n - 1])) && Matches(e, target.Substring(lDot + 1));
            return new[] { NameOf(e), e.StyleId, e.AutomationId, TextOf(e), NameOf(e) == null ? KindOf(e) : null, e is InputView || e is Picker ? e.GetType().Name : null }
                .Any(s => !string.IsNullOrEmpty(s) && string.Equals(s.Trim(), target.Trim(), StringComparison.OrdinalIgnoreCase));
        }

        static string KindOf(Element e) => e switch { Entry _ => "entry", Editor _ => "editor", Label l when Tappable(l) => "(tap)", _ => null };

        static bool Within(Element e, Element item)
        {
            for (; e != null; e = e.Parent) if (e == item) return true;
            return false;
        }

        // The app's fields name its elements (XamlC's x:Name fields, or the fields of a page built in code).
        void NameFields(Element owner)
        {
            for (Type t = owner.GetType(); t != null && t.Assembly == appAssembly; t = t.BaseType)
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    if (typeof(Element).IsAssignableFrom(f.FieldType) && f.GetValue(owner) is Element e && !names.ContainsKey(e))
                        names[e] = f.Name;
        }

        static IEnumerable<Element> Children(Element e)
        {
            var lChildren = ((IElementController)e).LogicalChildren;
            return e is Grid ? lChildren.OrderBy(c => Grid.GetRow(c)).ThenBy(c => Grid.GetColumn(c)) : (IEnumerable<Element>)lChildren;
        }

        void Walk(Element e, int depth, (SfListView list, List<View> items)? inList)
        {
            if (e is VisualElement v && !v.IsVisible) return;
            NameFields(e);
            string lIndent = new string(' ', depth * 2);
            if (inList is var (lList, lItems) && e is View lView && lList.DataSource.DisplayItems.Contains(lView.BindingContext)
                && !Equals(lView.Parent?.BindingContext, lView.BindingContext))
            {
                lItems.Add(lView);
                var lParts = new List<string>();
                Collect(lView, lParts);
                Lines.Add($"{lIndent}{lItems.Count}.{(lList.SelectedItems.Contains(lView.BindingContext) ? "*" : "")} {string.Join(" | ", lParts)}");
                return;
            }
            Shown.Add(e);
            if (Describe(e) is string lLine) Lines.Add(lIndent + lLine);
            if (e is SfListView lNew)
            {
                Lists.Add((lNew, new List<View>()));
                inList = Lists[Lists.Count - 1];
                depth++;
            }
            foreach (Element c in Children(e)) Walk(c, depth, inList);
            // A ListView draws its rows through its template as cells (their parent is the list).
            if (e is ListView lRows)
                foreach (Cell lCell in ((ITemplatedItemsView<Cell>)lRows).TemplatedItems)
                    if (lCell is ViewCell lViewCell && lViewCell.View != null) Walk(lViewCell.View, depth + 1, inList);
        }

        // An item of a list is one line: what its template shows, joined.
        void Collect(Element e, List<string> parts)
        {
            if (e is VisualElement v && !v.IsVisible) return;
            Shown.Add(e);
            if (Describe(e) is string lLine && lLine.Length > 0) parts.Add(lLine);
            foreach (Element c in Children(e)) Collect(c, parts);
        }

        string Describe(Element e)
        {
            string n = NameOf(e), lName = n == null ? "" : " " + n;
            string lOff = e is VisualElement v && !v.IsEnabled ? " (disabled)" : "";
            switch (e)
            {
                case Label l:
                    string lText = TextOf(l);
                    return lText.Length == 0 ? null : lText + (Tappable(l) ? " (tap)" : "");
                case Button b: return $"[{TextOf(b)}]" + (n == null ? "" : $" ({n})") + lOff;
                case ImageButton _: return $"[{n ?? "image"}]" + lOff;
                case Entry en: return $"entry{lName}: \"{(en.IsPassword ? new string('•', en.Text?.Length ?? 0) : en.Text)}\"" + (string.IsNullOrEmpty(en.Placeholder) ? "" : $" ({en.Placeholder})") + lOff;
                case Editor ed: return $"editor{lName}: \"{ed.Text}\"" + (string.IsNullOrEmpty(ed.Placeholder) ? "" : $" ({ed.Placeholder})") + lOff;
                case SearchBar sb: return $"search{lName}: \"{sb.Text}\"" + (string.IsNullOrEmpty(sb.Placeholder) ? "" : $" ({sb.Placeholder})") + lOff;
                case Switch sw: return $"switch{lName}: {(sw.IsToggled ? "on" : "off")}" + lOff;
                case CheckBox cb: return $"[{(cb.IsChecked ? "x" : " ")}]{lName}" + lOff;
                case RadioButton r: return $"({(r.IsChecked ? "o" : " ")}) {r.Content}{lName}" + lOff;
                case Picker p:
                    return $"picker{lName}: \"{(p.SelectedIndex >= 0 && p.SelectedIndex < p.Items.Count ? p.Items[p.SelectedIndex] : "")}\"" + (string.IsNullOrEmpty(p.Title) ? "" : $" ({p.Title})")
                        + lOff + " choices: " + string.Join(" | ", p.Items.Select((i, k) => $"{k + 1} {i}"));
                case DatePicker d: return $"date{lName}: {d.Date:yyyy-MM-dd}" + lOff;
                case TimePicker t: return $"time{lName}: {t.Time:hh\\:mm}" + lOff;
                case ActivityIndicator a: return a.IsRunning ? "(busy)" : null;
                case WebView w: return $"web{lName}: " + ((w.Source as UrlWebViewSource)?.Url ?? Flat((w.Source as HtmlWebViewSource)?.Html)) + WebViewHost.Describe(w);
                case SfListView l: return $"list{lName}: {l.DataSource.DisplayItems.Count} items";
                case View w when (Tappable(w) || HoldsOneTappable(w)) && n != null: return $"[{n}]" + lOff;
            }
            return null;
        }
    }
}
