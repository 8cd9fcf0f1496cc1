/*
 * Edits a date-valued provider field through a DatePicker shown in the set-value popup.
 * getTemplateContentForSetValuePopup creates the picker and keeps it in _picker, which
 * getFieldValueFromTemplate and focus read afterwards, so they depend on the popup content having
 * been built first. The picker starts at the field's stored date, or at the current time when
 * there is none, and is exposed to accessibility services under the field title.
 */
using System;
using PelneRix.Buffer;
using Xamarin.CommunityToolkit.Effects;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

#nullable enable
namespace BeldaLor.CustomUIComponents.Provider.FieldsView {
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class DateTimeView : ApProviderFieldBase {
		public static readonly BindableProperty isTimeProperty = BindableProperty.Create(nameof(isTime), typeof(bool), typeof(DateTimeView), false, BindingMode.TwoWay);
		public static readonly BindableProperty dateTimeValueProperty = BindableProperty.Create(nameof(dateTimeValue), typeof(DateTime), typeof(DateTimeView), null, BindingMode.TwoWay);

		public bool isTime {
			get { return (bool)GetValue(isTimeProperty); }
			set { SetValue(isTimeProperty, value); }
		}

		public DateTime dateTimeValue {
			get { return (DateTime)GetValue(dateTimeValueProperty); }
			set { SetValue(dateTimeValueProperty, value); }
		}

		private DatePicker _picker;

		public DateTimeView () {
			InitializeComponent();
		}

		protected override object getFieldValueFromTemplate() {
			return _picker.Date;
		}

		protected override View getTemplateContentForSetValuePopup(Pages.PopUp.Popup pPopup) {
			_picker = new DatePicker {
				Date = (this.providerField is {  } field && field.fieldValue is DateTime dt && dt.isNotNull()) ? dt : DateTime.Now,
				HorizontalOptions = LayoutOptions.StartAndExpand
			};

			AutomationProperties.SetIsInAccessibleTree(_picker, true);
			SemanticEffect.SetDescription(_picker, this.fieldTitle);

            // On Android, picking a date confirms the popup at once, without a separate confirm
            // step.
            if (Device.RuntimePlatform == "Android")
				_picker.DateSelected += (sender, args) => confirmCommand (pPopup);

			return _picker;
		}

		protected override void focus() {
			// Dropping focus first lets the following Focus call take effect again when the picker
			// already has focus.
			if (_picker.IsFocused)
				_picker.Unfocus();

			_picker.Focus();
		}
	}
}
