/*
 * Shows a provider field as an on/off value that is toggled in place rather than edited in a
 * popup. Tapping the action button flips the field's value, treating null as false so the first
 * tap yields true, and does nothing when the field is missing or read-only; the popup hooks supply
 * no content and no focus.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace BeldaLor.CustomUIComponents.Provider.FieldsView {
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class BooleanView : ApProviderFieldBase {
        public static readonly BindableProperty booleanValueProperty = BindableProperty.Create(nameof(booleanValue), typeof(bool), typeof(BooleanView), false, BindingMode.TwoWay);

		public bool booleanValue {
            get { return (bool) GetValue(booleanValueProperty); }
            set { SetValue(booleanValueProperty, value); }
		}

		public BooleanView () {
			InitializeComponent();
		}

		public override void actionButtonTapped(object pSender, System.EventArgs pE) {
			if (this.providerField != null && !this.providerField.readOnly)
				this.providerField.fieldValue = this.providerField.fieldValue != null ? !(bool) this.providerField.fieldValue : true;
		}

		protected override object getFieldValueFromTemplate() {
			return this.booleanValue;
		}

		protected override View getTemplateContentForSetValuePopup(Pages.PopUp.Popup pPopup) {
			return null;
		}

		protected override void focus() {

		}
	}
}
