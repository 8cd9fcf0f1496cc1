// Stand-in for the phone's touch screen and keys: the command layer of the host. Each command does on
// the UI thread what the user's finger would do to the element it names (x:Name, AutomationId or
// visible text, case-insensitive), then waits until the UI has settled and shows the screen again.
// Open alerts, action sheets and prompts wait for `answer`. Pages get IsPlatformEnabled and
// Appearing/Disappearing as the phone shows and hides them, as Android's renderers do.
//   screen | type TARGET TEXT | tap TARGET | pick TARGET N | swipe LIST N | toggle TARGET | slide TARGET N | date TARGET yyyy-mm-dd
//   time TARGET hh:mm | answer TEXT | back | file PATH | network on|off | turn | quit
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Syncfusion.ListView.XForms;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Internals;

namespace BeldaLor.Host
{
    public class HostSession
    {
        static readonly List<object> dialogs = FormsPlatform.Dialogs;
        readonly UiThread ui;
        readonly List<string> notes = new List<string>();
        List<Page> shown = new List<Page>();
        Size screen = Device.Info.ScaledScreenSize;
        public Application App { get; private set; }
        public bool Ended { get; private set; }

        HostSession(UiThread pUi) => ui = pUi;

        // Starts the app as the Android head does: the platform first, then the App, then its start.
        public static HostSession Start(Func<Application> createApp, Action<Exception> unhandled = null)
        {
            FormsPlatform.Init();
            var lSession = new HostSession(FormsPlatform.Ui);
            lSession.ui.Invoke(() =>
            {
                dialogs.Clear();
                lSession.ui.ClearTimers();
                lSession.ui.Unhandled = e => { lSession.notes.Add("! " + e.Message); unhandled?.Invoke(e); };
                lSession.ui.Drained = lSession.SyncAppearing;
                lSession.App = createApp();
                Application.Current = lSession.App;
                lSession.App.SendStart();
                lSession.SyncAppearing();
            }).Wait();
            lSession.Settle().Wait();
            return lSession;
        }

        public string Screen() => ui.IsCurrent ? Render() : ui.Invoke(Render).Result;

        public async Task<string> Run(string command)
        {
            await ui.Invoke(() => { if (Do(command.Trim()) is string lNote) notes.Add("? " + lNote); });
            await Settle().ConfigureAwait(false);
            return Screen();
        }

        // Settled: the UI thread idle for a while, no timer due soon, no request out (at most 30 s).
        async Task Settle()
        {
            for (DateTime lEnd = DateTime.UtcNow.AddSeconds(30); !ui.Settled(250) && DateTime.UtcNow < lEnd;)
                await Task.Delay(25).ConfigureAwait(false);
        }

        string Render()
        {
            var lScreen = new ScreenText(App, dialogs, notes);
            notes.Clear();
            return string.Join("\n", lScreen.Lines);
        }

        void SyncAppearing()
        {
            if (App == null) return;
            List<Page> lNow = ScreenText.Displayed(App);
            foreach (Page p in shown.Where(p => !lNow.Contains(p)).Reverse()) p.SendDisappearing();
            foreach (Page p in lNow.Where(p => !shown.Contains(p))) { p.IsPlatformEnabled = true; p.SendAppearing(); WebViewHost.Appearing(p); }
            shown = lNow;
        }

        static string Unquote(string s) => s.Length >= 2 && s[0] == '"' && s[s.Length - 1] == '"' ? s.Substring(1, s.Length - 2) : s;

        static (string first, string rest) FirstWord(string s)
        {
            s = s.Trim();
            int lEnd = s.StartsWith("\"") ? s.IndexOf('"', 1) + 1 : s.IndexOf(' ');
            return lEnd <= 0 ? (Unquote(s), "") : (Unquote(s.Substring(0, lEnd)), s.Substring(lEnd).Trim());
        }

        static (string rest, string last) LastWord(string s)
        {
            s = s.Trim();
            int lAt = s.LastIndexOf(' ');
            return lAt < 0 ? ("", s) : (Unquote(s.Substring(0, lAt).Trim()), s.Substring(lAt + 1));
        }

        string Do(string line)
        {
            var (lVerb, lArgs) = FirstWord(line);
            lVerb = lVerb.ToLowerInvariant();
            if (lVerb == "" || lVerb == "screen") return null;
            if (lVerb == "quit") { App.SendSleep(); Ended = true; return "the app is closed"; }
            if (lVerb == "answer") return Answer(Unquote(lArgs));
            if (lVerb == "back") return Back();
            if (lVerb == "network") { DeviceStandIn.Online = lArgs.Trim().ToLowerInvariant() != "off"; return DeviceStandIn.Online ? "the phone is online" : "the phone is offline"; }
            if (lVerb == "turn") return Turn();
            if (lVerb == "file") { DeviceStandIn.NextFile = Path.GetFullPath(Unquote(lArgs)); return "the next picture or file is " + DeviceStandIn.NextFile; }
            if (!new[] { "tap", "type", "pick", "swipe", "toggle", "slide", "date", "time" }.Contains(lVerb)) return $"unknown command {lVerb}";
            if (dialogs.Count > 0) return "an alert is open: answer it first";
            var lScreen = new ScreenText(App, dialogs, new string[0]);
            switch (lVerb)
            {
                case "tap": return Tap(lScreen, Unquote(lArgs));
                case "type":
                    var (lTarget, lText) = FirstWord(lArgs);
                    if (WebViewHost.Type(lScreen.Shown, lTarget, Unquote(lText))) return null;
                    return Act(lScreen, lTarget, e => e is InputView i && i.IsEnabled && !i.IsReadOnly ? e : null, e =>
                    {
                        var lInput = (InputView)e;
                        lText = Unquote(lText);
                        // Setting the whole text at once raises TextChanged only once and never
                        // raises Completed. On the phone, typing raises TextChanged for each
                        // character, and the keyboard's done key raises Completed.
                        lInput.Text = lInput.MaxLength >= 0 && lText.Length > lInput.MaxLength ? lText.Substring(0, lInput.MaxLength) : lText;
                    });
                case "toggle":
                    return Act(lScreen, Unquote(lArgs), e => e is Switch || e is CheckBox || e is RadioButton ? e : null, e =>
                    {
                        if (e is Switch s) s.IsToggled = !s.IsToggled;
                        else if (e is CheckBox c) c.IsChecked = !c.IsChecked;
                        else ((RadioButton)e).IsChecked = true;
                    });
                case "pick":
                    var (lWhat, lN) = LastWord(lArgs);
                    if (!int.TryParse(lN, out int n)) return "pick TARGET N: N is a number from 1";
                    string lError = null;
                    string lNote = Act(lScreen, lWhat, e => e is Picker || e is SfListView ? e : null, e =>
                    {
                        if (e is Picker p)
                        {
                            if (n < 1 || n > p.Items.Count) lError = $"{lWhat} has {p.Items.Count} choices";
                            else p.SelectedIndex = n - 1;
                        }
                        else
                        {
                            List<View> lItems = lScreen.Lists.First(l => l.list == e).items;
                            if (n < 1 || n > lItems.Count) lError = $"{lWhat} has {lItems.Count} items";
                            else lError = TapOn(lItems[n - 1]);
                        }
                    });
                    return lNote ?? lError;
                case "swipe":
                    var (lSwiped, lK) = LastWord(lArgs);
                    if (!int.TryParse(lK, out int k)) return "swipe LIST N: N is a number from 1";
                    return Act(lScreen, lSwiped, e => e as SfListView, e =>
                    {
                        List<View> lItems = lScreen.Lists.First(l => l.list == e).items;
                        if (k >= 1 && k <= lItems.Count) ((SfListView)e).SwipeItem(lItems[k - 1].BindingContext);
                    });
                case "slide":
                    var (lSlid, lValue) = LastWord(lArgs);
                    if (!double.TryParse(lValue, NumberStyles.Float, CultureInfo.InvariantCulture, out double v)) return "slide TARGET N: N is a number";
                    return Act(lScreen, lSlid, e => e is Slider ? e : null, e => ((Slider)e).Value = v);
                case "date":
                    var (lDateTarget, lDate) = LastWord(lArgs);
                    if (!DateTime.TryParseExact(lDate, "yyyy-MM-dd", CultureInfo.InvariantCulture, DateTimeStyles.None, out DateTime d)) return "date TARGET yyyy-mm-dd";
                    return Act(lScreen, lDateTarget, e => e is DatePicker ? e : null, e => ((DatePicker)e).Date = d);
                default:
                    var (lTimeTarget, lTime) = LastWord(lArgs);
                    if (!TimeSpan.TryParseExact(lTime, "h\\:mm", CultureInfo.InvariantCulture, out TimeSpan t)) return "time TARGET hh:mm";
                    return Act(lScreen, lTimeTarget, e => e is TimePicker ? e : null, e => ((TimePicker)e).Time = t);
            }
        }

        // The first element on screen that the target names and that (or whose content) takes the action.
        string Act(ScreenText screen, string target, Func<Element, Element> takes, Action<Element> act)
        {
            foreach (Element e in screen.Shown.Where(e => screen.Matches(e, target)))
                if (new[] { e }.Concat(((IElementController)e).Descendants()).Select(takes).FirstOrDefault(x => x != null) is Element lHit)
                {
                    act(lHit);
                    return null;
                }
            return $"nothing on the screen named \"{target}\" takes that";
        }

        string Tap(ScreenText screen, string target)
        {
            foreach (Page p in screen.Chain)
            {
                if (p.ToolbarItems.FirstOrDefault(t => string.Equals(t.Text, target, StringComparison.OrdinalIgnoreCase)) is ToolbarItem lItem)
                {
                    ((IMenuItemController)lItem).Activate();
                    return null;
                }
                if (p is TabbedPage lTabs && lTabs.Children.FirstOrDefault(c => string.Equals(c.Title, target, StringComparison.OrdinalIgnoreCase)) is Page lTab)
                {
                    lTabs.CurrentPage = lTab;
                    return null;
                }
                if (p is FlyoutPage f && !f.IsPresented && string.Equals(target, "menu", StringComparison.OrdinalIgnoreCase))
                {
                    f.IsPresented = true;
                    return null;
                }
            }
            foreach (Element e in screen.Shown.Where(e => screen.Matches(e, target)))
                if (TapOn(e) is var lNote && lNote != "nothing to tap there") return lNote;
            if (WebViewHost.Tap(screen.Shown, target)) return null;
            if (int.TryParse(target, out int n) && screen.Lists.FirstOrDefault(l => l.items.Count >= n && n > 0).items is List<View> lItems)
                return TapOn(lItems[n - 1]);
            return $"nothing on the screen named \"{target}\" to tap";
        }

        // A finger on the element: the innermost button, tappable view, switch or check box under it.
        static string TapOn(Element e)
        {
            Element lStart = e;
            for (; e != null && !(e is Page); e = e.Parent)
            {
                if (e is VisualElement v && !v.IsEnabled) return "it is disabled";
                switch (e)
                {
                    // Only Clicked is raised here, for this button and the image button below. On
                    // Android, Xamarin.Forms also raises Pressed and Released as the finger goes
                    // down and comes up.
                    case Button b: b.SendClicked(); return null;
                    case ImageButton i: i.SendClicked(); return null;
                    case Switch s: s.IsToggled = !s.IsToggled; return null;
                    case CheckBox c: c.IsChecked = !c.IsChecked; return null;
                    case RadioButton r: r.IsChecked = true; return null;
                    case Cell c when c.Parent is ListView l: l.NotifyRowTapped(((ITemplatedItemsView<Cell>)l).TemplatedItems.GetGlobalIndexOfItem(c.BindingContext), c); return null;
                    case View w when w.GestureRecognizers.OfType<TapGestureRecognizer>().Any(g => g.NumberOfTapsRequired <= 1):
                        foreach (TapGestureRecognizer g in w.GestureRecognizers.OfType<TapGestureRecognizer>().Where(g => g.NumberOfTapsRequired <= 1).ToList())
                            g.SendTapped(w);
                        return null;
                }
            }
            // A finger on a layout lands on the tappable view it holds (an image in a frame).
            if (((IElementController)lStart).Descendants().OfType<View>().FirstOrDefault(v => v.IsVisible && v.GestureRecognizers.OfType<TapGestureRecognizer>().Any()) is View lInner)
                return TapOn(lInner);
            return "nothing to tap there";
        }

        string Answer(string text)
        {
            if (dialogs.Count == 0) return "no alert is open";
            object lDialog = dialogs[dialogs.Count - 1];
            bool Is(string button) => button != null && string.Equals(button.Trim(), text.Trim(), StringComparison.OrdinalIgnoreCase);
            switch (lDialog)
            {
                case AlertArguments a when Is(a.Accept) || Is(a.Cancel): dialogs.Remove(a); a.SetResult(Is(a.Accept)); return null;
                case ActionSheetArguments s when s.Buttons.Concat(new[] { s.Destruction, s.Cancel }).FirstOrDefault(Is) is string lButton:
                    dialogs.Remove(s); s.SetResult(lButton); return null;
                case PromptArguments r: dialogs.Remove(r); r.SetResult(Is(r.Cancel) ? null : text); return null;
            }
            return $"the alert has no button \"{text}\"";
        }

        // The phone turned a quarter: the pages shown take the screen's new size, and their SizeAllocated fires.
        string Turn()
        {
            screen = new Size(screen.Height, screen.Width);
            // Here every displayed page gets the full screen, nested pages included. On the phone,
            // a page inside a navigation, tabbed or flyout page gets only the area its bars leave
            // free.
            foreach (Page p in ScreenText.Displayed(App)) p.Layout(new Rectangle(Point.Zero, screen));
            return screen.Width > screen.Height ? "the phone is in landscape" : "the phone is upright";
        }

        // Android's back key: it closes the alert, then the modal page, the open menu, then the page.
        string Back()
        {
            if (dialogs.Count > 0)
            {
                object lDialog = dialogs[dialogs.Count - 1];
                dialogs.Remove(lDialog);
                if (lDialog is AlertArguments a) a.SetResult(false);
                else if (lDialog is ActionSheetArguments s) s.SetResult(s.Cancel);
                else ((PromptArguments)lDialog).SetResult(null);
                return null;
            }
            if (App.NavigationProxy.ModalStack.LastOrDefault() is Page lModal)
            {
                if (!lModal.SendBackButtonPressed()) App.NavigationProxy.PopModalAsync();
                return null;
            }
            if (new ScreenText(App, dialogs, new string[0]).Chain.OfType<FlyoutPage>().FirstOrDefault(f => f.IsPresented) is FlyoutPage lFlyout)
            {
                lFlyout.IsPresented = false;
                return null;
            }
            // Here the app stays on screen and no Sleep is sent. On the phone, leaving the app
            // sends Application's Sleep.
            return App.MainPage?.SendBackButtonPressed() == true ? null : "back leaves the app (Android puts it in the background)";
        }
    }
}
