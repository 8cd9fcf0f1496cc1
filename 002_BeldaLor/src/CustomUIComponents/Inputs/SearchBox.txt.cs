/*
 * A search input view that wraps an entry in a border with a clear tap target, and delays its
 * textTyped event until typing pauses. Each TextChanged restarts a one-shot System.Timers.Timer;
 * when it elapses, textTyped is raised on the main thread with the entry's current text. The
 * constructor moves the view's own background color onto the border and makes the view
 * transparent. initialize cascades to Content once, and finalize disposes the timer, detaches all
 * subscribers and cascades finalization.
 */
using BeldaLor.Helpers;
using Syncfusion.XForms.Border;
using PelneRix.Utils;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

using System.Timers;
using LeoJHarris.FormsPlugin.Abstractions;

namespace BeldaLor.CustomUIComponents.Inputs
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SearchBox : ContentView, IInitializable
    {
            #region Fields
            /// <summary>
            /// True while textTyped handlers run on the main thread; TextChanged and timer elapses
            /// that arrive meanwhile are ignored, so text changed by a handler does not start
            /// another delayed event.
            /// </summary>
            private bool _isBusy;
            #endregion

            /// <summary>
            /// Raised once typing pauses for textTypedEventDelay milliseconds; OldTextValue is
            /// always an empty string and NewTextValue is the entry's text at that moment.
            /// </summary>
            public event EventHandler<TextChangedEventArgs> textTyped;
            /// <summary>
            /// Raised after a clear tap, once the entry is emptied and focused again.
            /// </summary>
            public event EventHandler btnClearTapped;

            #region Properties
            public static readonly BindableProperty textColorProperty = BindableProperty.Create(nameof(textColor), typeof(Color), typeof(SearchBox), Color.Black);
            public Color textColor
            {
                get
                {
                    return (Color)GetValue(textColorProperty);
                }
                set
                {
                    SetValue(textColorProperty, value);
                }
            }

            public static readonly BindableProperty placeholderColorProperty = BindableProperty.Create(nameof(placeholderColor), typeof(Color), typeof(SearchBox), Color.Black);
            public Color placeholderColor
            {
                get
                {
                    return (Color)GetValue(placeholderColorProperty);
                }
                set
                {
                    SetValue(placeholderColorProperty, value);
                }
            }

            public static readonly BindableProperty textSizeProperty = BindableProperty.Create(nameof(textSize), typeof(int), typeof(SearchBox), 16);
            public int textSize
            {
                get
                {
                    return (int)GetValue(textSizeProperty);
                }
                set
                {
                    SetValue(textSizeProperty, value);
                }
            }

            public static readonly BindableProperty iconSizeProperty = BindableProperty.Create(nameof(iconSize), typeof(int), typeof(SearchBox), 21);
            public int iconSize
            {
                get
                {
                    return (int)GetValue(iconSizeProperty);
                }
                set
                {
                    SetValue(iconSizeProperty, value);
                }
            }

            public static readonly BindableProperty textMarginProperty = BindableProperty.Create(nameof(textMargin), typeof(Thickness), typeof(SearchBox), new Thickness(0));
            public Thickness textMargin
            {
                get
                {
                    return (Thickness)GetValue(textMarginProperty);
                }
                set
                {
                    SetValue(textMarginProperty, value);
                }
            }

            public static readonly BindableProperty backgroundColorProperty = BindableProperty.Create(nameof(backgroundColor), typeof(Color), typeof(SearchBox), Color.Transparent);
            public Color backgroundColor
            {
                get
                {
                    return (Color)GetValue(backgroundColorProperty);
                }
                set
                {
                    SetValue(backgroundColorProperty, value);
                }
            }

            public static readonly BindableProperty cornerRadiusProperty = BindableProperty.Create(nameof(cornerRadius), typeof(Thickness), typeof(SearchBox), new Thickness(0));
            public Thickness cornerRadius
            {
                get
                {
                    return (Thickness)GetValue(cornerRadiusProperty);
                }
                set
                {
                    SetValue(cornerRadiusProperty, value);
                }
            }

            public static readonly BindableProperty textProperty = BindableProperty.Create(nameof(text), typeof(string), typeof(SearchBox));
            public string text
            {
                get
                {
                    return (string)GetValue(textProperty);
                }
                set
                {
                    SetValue(textProperty, value);
                }
            }

            /// <summary>
            /// Delay in milliseconds, read on every timer reset, so a new value takes effect from
            /// the next keystroke.
            /// </summary>
            public static readonly BindableProperty textTypedEventDelayProperty = BindableProperty.Create(nameof(textTypedEventDelay), typeof(int), typeof(SearchBox), 500);
            public int textTypedEventDelay
            {
                get
                {
                    return (int)GetValue(textTypedEventDelayProperty);
                }
                set
                {
                    SetValue(textTypedEventDelayProperty, value);
                }
            }
            #endregion

            /// <summary>
            /// One timer per instance, reused for every keystroke and disposed in finalize.
            /// </summary>
            System.Timers.Timer _timer = new System.Timers.Timer();

            #region Constructors
            public SearchBox()
            {
                InitializeComponent();

                // Copied once here; later changes to this view's HeightRequest are not passed on
                // by this code.
                txtSearchTerm.HeightRequest = this.HeightRequest;

                // Scales each 0–1 channel to 0–255 with rounding, e.g. R 0.5 gives 127.5, rounded
                // to 128, so the border takes the view's color.
                bdrBorder.BackgroundColor = Color.FromRgba((int)Math.Round(this.BackgroundColor.R*255), (int)Math.Round(this.BackgroundColor.G*255), (int)Math.Round(this.BackgroundColor.B*255), (int)Math.Round(this.BackgroundColor.A*255));
                // Cleared so that only the border shows the color, not the whole view behind it.
                this.BackgroundColor = Color.Transparent;

                txtSearchTerm.Placeholder = "Search".getDisplayString().ToUpper();
            }
            #endregion

            public void focus()
            {
                txtSearchTerm.Focus();
            }

            public void unfocus()
            {
                // Unfocus is called only when the entry actually has focus.
                if (txtSearchTerm.IsFocused)
                    txtSearchTerm.Unfocus();
            }

            #region Control Events
            private void lblClearSearchBox_Tapped(object pSender, EventArgs pE)
            {
                if (!string.IsNullOrEmpty(txtSearchTerm.Text))
                    txtSearchTerm.Text = string.Empty;

                // Focus returns to the entry so the user can type a new term at once.
                txtSearchTerm.Focus();

                btnClearTapped?.Invoke(this, pE);
            }
            #endregion

            #region TextChanged event helpers
            /// <summary>
            /// Disabling before re-enabling restarts the countdown, so the event fires only after a
            /// full quiet period; with a 500 ms delay and keystrokes at 0, 300 and 600 ms, it
            /// elapses once at 1100 ms.
            /// </summary>
            void resetTimer()
            {
                _timer.Enabled = false;
                // AutoReset false makes each countdown fire at most once.
                _timer.AutoReset = false;
                _timer.Interval = textTypedEventDelay;

                // Removing before adding keeps exactly one Elapsed subscription although this runs
                // on every keystroke.
                _timer.Elapsed -= timerElapsed;
                _timer.Elapsed += timerElapsed;

                _timer.Enabled = true;
            }

            /// <summary>
            /// Elapsed runs on a thread-pool thread, so reading the entry and raising textTyped are
            /// moved onto the main thread.
            /// </summary>
            void timerElapsed(object pSender, ElapsedEventArgs pE)
            {
                // Stops the timer so it stays idle until the next keystroke.
                _timer.Enabled = false;

                if (_isBusy)
                    return;

                Device.BeginInvokeOnMainThread(() =>
                {
                    _isBusy = true;

                    // The finally block clears _isBusy even if a subscriber throws, otherwise
                    // typing would never raise textTyped again.
                    try
                    {
                        // The previous text is not tracked, so an empty string is passed as the
                        // old value.
                        textTyped?.Invoke(this, new TextChangedEventArgs("", txtSearchTerm.Text));
                    }
                    finally
                    {
                        _isBusy = false;
                    }
                });
            }
            #endregion
            
            private void txtSearchTerm_TextChanged(object pSender, TextChangedEventArgs pE)
            {
                if (_isBusy)
                    return;

                resetTimer();
            }

            #region IInitializable implementation
            /// <summary>
            /// The result of the cascade is stored, so a false result leaves the view uninitialized
            /// and a later call tries again; once it succeeds, further calls return true without
            /// repeating it.
            /// </summary>
            public bool initialize()
            {
                if (!initialized)
                    return initialized = App.cascadeInitialize(this.Content);
                else
                    return true;
            }

            public void finalize(List<Task> pEndTasks)
            {
                // Calling finalize again, or before initialize has succeeded, does nothing.
                if (!initialized)
                    return;

                initialized = false;

                _timer.Dispose();

                // Every subscriber is removed one by one from the invocation list, so the view
                // keeps no references to outside handlers.
                if (textTyped != null)
                    foreach (EventHandler<TextChangedEventArgs> evt in textTyped.GetInvocationList())
                        textTyped -= evt;

                if (btnClearTapped != null)
                    foreach (EventHandler evt in btnClearTapped.GetInvocationList())
                        btnClearTapped -= evt;

                // A new delegate with the same target and method compares equal to the subscribed
                // one, so this removes the existing subscription.
                txtSearchTerm.TextChanged -= new EventHandler<TextChangedEventArgs>(txtSearchTerm_TextChanged);

                // Finalize components
                App.cascadeFinalize(this.Content, pEndTasks);
            }

            /// <summary>
            /// Set only by initialize and finalize, and used by both to make repeated calls no-ops.
            /// </summary>
            public bool initialized { get; private set; }
            #endregion
        }
}
