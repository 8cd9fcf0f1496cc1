/*
 * Provides a text entry for times in HH:MM form, optionally prefixed with + or -, whose attached
 * behavior checks each keystroke as the text grows. The constructor caps the length and attaches
 * InputFieldTimeBehavior, which subscribes to TextChanged, reverts characters that break the hour
 * (00–23) or minute (00–59) pattern, inserts the colon after the hours, and sets the entry's
 * TimeIsValid flag once the text reaches full length.
 */
using Xamarin.Forms;

namespace BeldaLor.CustomUIComponents.Inputs
{
    public class InputFieldTime : Entry
    {
        /// <summary>
        /// The behavior resets this to false on every text change and sets it true only when the
        /// text reaches full length (five characters unsigned, six signed).
        /// </summary>
        public bool TimeIsValid { get; set; }

        public InputFieldTime()
        {
            // Six characters fit a sign plus HH:MM, e.g. "+12:34".
            MaxLength = 6;
            Behaviors.Add(new InputFieldTimeBehavior());
        }
    }

    public class InputFieldTimeBehavior : Behavior<InputFieldTime>
    {
        protected override void OnAttachedTo(InputFieldTime bindable)
        {
            bindable.TextChanged += CustomTextChange;
            base.OnAttachedTo(bindable);
        }

        protected override void OnDetachingFrom(InputFieldTime bindable)
        {
            bindable.TextChanged -= CustomTextChange;
            base.OnDetachingFrom(bindable);
        }

        /// <summary>
        /// Parses the single character with int.TryParse, so only a digit 0–9 passes; GetNumber
        /// returns 0 for anything else, which is why callers test IsNumber first.
        /// </summary>
        bool IsNumber(char value)
        {
            return int.TryParse(value.ToString(), out int val);
        }

        int GetNumber(char value)
        {
            if (!int.TryParse(value.ToString(), out int val))
                return 0;

            return val;
        }

        void CustomTextChange(object sender, TextChangedEventArgs e)
        {
            InputFieldTime textbox = (InputFieldTime)sender;
            textbox.TimeIsValid = false;

            // Only growing text is checked; OldTextValue is null the first time text is set, so
            // that change skips validation.
            if (e.OldTextValue != null && e.NewTextValue.Length > 0 && e.NewTextValue.Length > e.OldTextValue.Length)
            {
                //entering data
                if (e.NewTextValue[0] == '+' || e.NewTextValue[0] == '-')
                {
                    // Signed form: the first hour digit after the sign must be 0–2.
                    if ((e.NewTextValue.Length == 2) &&
                        (!IsNumber(e.NewTextValue[1]) || (GetNumber(e.NewTextValue[1]) > 2)))
                    {
                        textbox.Text = e.OldTextValue;
                    }
                    else if (e.NewTextValue.Length == 3)
                    {
                        // Second hour digit may be any digit, but at most 3 when the first is 2,
                        // e.g. "+24" is reverted while "+23" becomes "+23:".
                        if (!IsNumber(e.NewTextValue[2]) ||
                            (GetNumber(e.NewTextValue[1]) == 2 && GetNumber(e.NewTextValue[2]) > 3))  //23 hours limit
                        {
                            textbox.Text = e.OldTextValue;
                        }
                        else
                            textbox.Text = e.NewTextValue + ":";
                    }
                    else if (e.NewTextValue.Length == 4)
                    {
                        // Setting Text here raises TextChanged again; after the colon is appended,
                        // the new length-4 text ends in ':' and passes unchanged, whereas a digit
                        // typed where the colon belongs is moved after an inserted colon, e.g.
                        // "+123" becomes "+12:3".
                        if (e.NewTextValue[3] != ':')
                        {
                            if (!IsNumber(e.NewTextValue[3]) || GetNumber(e.NewTextValue[3]) > 5)   //look for 59 minutes limit
                                textbox.Text = e.OldTextValue;
                            else
                                textbox.Text = e.NewTextValue.Substring(0, 3) + ":" + e.NewTextValue[3].ToString();
                        }
                    }
                    else if (e.NewTextValue.Length == 5)
                    {
                        // The first minute digit is limited to 0–5; the last digit, checked at
                        // length 6, may be any digit.
                        if (!IsNumber(e.NewTextValue[4]) || GetNumber(e.NewTextValue[4]) > 5)   //look for 59 minutes limit
                            textbox.Text = e.OldTextValue;
                    }
                    else if (e.NewTextValue.Length == 6)
                    {
                        if (!IsNumber(e.NewTextValue[5]))
                            textbox.Text = e.OldTextValue;
                    }

                    if (e.NewTextValue.Length == 6)
                        textbox.TimeIsValid = true;
                }
                else
                {
                    // The unsigned form mirrors the signed checks one position earlier, e.g. "1" →
                    // "12" → "12:" → "12:3" → "12:34".
                    if ((e.NewTextValue.Length == 1) &&
                        (!IsNumber(e.NewTextValue[0]) || (GetNumber(e.NewTextValue[0]) > 2)))
                    {
                        textbox.Text = e.OldTextValue;
                    }
                    else if (e.NewTextValue.Length == 2)
                    {
                        if (!IsNumber(e.NewTextValue[1]) ||
                            (GetNumber(e.NewTextValue[0]) == 2 && GetNumber(e.NewTextValue[1]) > 3))  //23 hours limit
                        {
                            textbox.Text = e.OldTextValue;
                        }
                        else
                            textbox.Text = e.NewTextValue + ":";
                    }
                    else if (e.NewTextValue.Length == 3)
                    {
                        if (e.NewTextValue[2] != ':')
                        {
                            if (!IsNumber(e.NewTextValue[2]) || GetNumber(e.NewTextValue[2]) > 5)   //look for 59 minutes limit
                                textbox.Text = e.OldTextValue;
                            else
                                textbox.Text = e.NewTextValue.Substring(0, 2) + ":" + e.NewTextValue[2].ToString();
                        }
                    }
                    else if (e.NewTextValue.Length == 4)
                    {
                        if (!IsNumber(e.NewTextValue[3]) || GetNumber(e.NewTextValue[3]) > 5)   //look for 59 minutes limit
                            textbox.Text = e.OldTextValue;
                    }
                    else if (e.NewTextValue.Length == 5)
                    {
                        if (!IsNumber(e.NewTextValue[4]))
                            textbox.Text = e.OldTextValue;
                    }
                    else if (e.NewTextValue.Length == 6 && e.NewTextValue[5] != '+' && e.NewTextValue[5] != '-')
                    {
                        // A sixth character after an unsigned time is kept only if it is + or -.
                        textbox.Text = e.OldTextValue;
                    }

                    if (e.NewTextValue.Length == 5)
                        textbox.TimeIsValid = true;
                }
            }
            else
            {
                // Deletions and replacements are not checked; only length decides validity, so any
                // unsigned five-character text counts as valid.
                if (e.NewTextValue.Length == 5 && e.NewTextValue[0] != '+' && e.NewTextValue[0] != '-')
                    textbox.TimeIsValid = true;
            }
        }
    }
}
