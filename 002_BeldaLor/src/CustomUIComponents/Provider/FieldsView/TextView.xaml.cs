/*
 * Edits a plain text provider field through a single-line Entry in the set-value popup, kept in
 * _entryValue for the later focus and value reads. The keyboard switches to the email layout when
 * the field name contains "email" in any letter case, e.g. "ContactEmail", and pressing return
 * confirms the popup.
 */
using PelneRix.Buffer;
using BeldaLor.Pages.PopUp;
using System;
using System.Windows.Input;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

#nullable enable
namespace BeldaLor.CustomUIComponents.Provider.FieldsView {
	[XamlCompilation (XamlCompilationOptions.Compile)]
	public partial class TextView : ApProviderFieldBase {
		Entry _entryValue;

		public TextView () {
			InitializeComponent ();
		}

		protected override View getTemplateContentForSetValuePopup (Pages.PopUp.Popup pPopup) {
			_entryValue = new Entry {
				Text = (this.BindingContext is ApProviderFieldModel tModel) ? (string)tModel.fieldValue : "",
				Placeholder = PelneRix.Utils.Translation.getValueFromResource ("ProviderTextFieldPlaceholder"),
				Keyboard = (this.providerField.name.IndexOf("email", StringComparison.OrdinalIgnoreCase) >= 0) ? Keyboard.Email : Keyboard.Text,
				ReturnCommand = new Xamarin.Forms.Command<Popup> (confirmCommand),
				ReturnCommandParameter = pPopup,
			};

			if (this.providerField is TextApProviderFieldModel textApProviderField) {
				// A maxLen of zero or less leaves the length unlimited.
				_entryValue.MaxLength = (textApProviderField.maxLen > 0) ? textApProviderField.maxLen : Int32.MaxValue;
			}

			return _entryValue;
		}

		protected override void focus () {
			// Focus is not forced while an accessibility service is on.
			if (!App.IsAccessibilityServiceIsOn())
				_entryValue.Focus ();
		}

		protected override object getFieldValueFromTemplate () {
			return _entryValue.Text;
		}
	}
}
