/*
 * Edits a numeric provider field in a Syncfusion numeric text box placed in the set-value popup.
 * The box's decimal places, allowed range and format are chosen from the field's model and RPC
 * data type, and it is prefilled by parsing the string form of the field's current value. Pressing
 * the completion key confirms the popup, and getFieldValueFromTemplate later turns the entered
 * value into a double or null.
 */
using PelneRix.Buffer;
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

#nullable enable
namespace BeldaLor.CustomUIComponents.Provider.FieldsView {
	[XamlCompilation (XamlCompilationOptions.Compile)]
	public partial class NumericView : ApProviderFieldBase {
		Syncfusion.SfNumericTextBox.XForms.SfNumericTextBox _entryValue;

		public NumericView () {
			InitializeComponent ();
		}

		protected override View getTemplateContentForSetValuePopup (Pages.PopUp.Popup pPopup) {
			var numberOfDecimals = 0;
			string stringSyn = "n";
			// An explicit non-negative decimalSize wins, other float types get 4 decimals,
			// everything else 0; e.g. decimalSize -1 on a float field gives 4.
			if (providerField is NumericApProviderFieldModel numericApProviderFieldModel && numericApProviderFieldModel.decimalSize >= 0) {
				numberOfDecimals = numericApProviderFieldModel.decimalSize;
			} else if (providerField.dataType.isFloatType()) {
				numberOfDecimals = 4;
			}

			object minValue = null;
			object maxValue = null;
			// The range follows the storage type, e.g. dtByte limits input to 0 to 255; strings,
			// booleans and unlisted types leave both bounds null.
			switch(providerField.dataType) {
				case RPCFieldType.dtInteger:
					minValue = Int32.MinValue;
					maxValue = Int32.MaxValue;
					break;
				case RPCFieldType.dtExtended:
					minValue = decimal.MinValue;
					maxValue = decimal.MaxValue;
					break;
				case RPCFieldType.dtCurrency:
					minValue = decimal.MinValue;
					maxValue = decimal.MaxValue;
					// Currency uses the "c" format string; all other types keep "n".
					stringSyn = "c";
					break;
				case RPCFieldType.dtWord:
					minValue = UInt16.MinValue;
					maxValue = UInt16.MaxValue;
					break;
				case RPCFieldType.dtByte:
					minValue = Byte.MinValue;
					maxValue = Byte.MaxValue;
					break;
				case RPCFieldType.dtLargeint:
					minValue = Int64.MinValue;
					maxValue = Int64.MaxValue;
					break;
				case RPCFieldType.dtString:
				case RPCFieldType.dtBoolean:
					break;

			}

			_entryValue = new Syncfusion.SfNumericTextBox.XForms.SfNumericTextBox {
				Value = RPCBuffer.tryRPCStrToFloat((this.providerField is {  } field) ? System.Convert.ToString(field.fieldValue) : "", 0),
				MaximumNumberDecimalDigits = numberOfDecimals,
				Minimum = minValue,
				Maximum = maxValue,
				TextAlignment = TextAlignment.End,
				AllowNull = true,
				SelectAllOnFocus = true,
				FormatString = stringSyn,
				ValueChangeMode = Syncfusion.SfNumericTextBox.XForms.ValueChangeMode.OnLostFocus,
				Watermark = PelneRix.Utils.Translation.getValueFromResource ("ProviderNumericFieldPlaceholder"),
			};

			_entryValue.Completed += (sender, args) => confirmCommand(pPopup);

			return _entryValue;
		}

		protected override void focus () {
			// Focus is not forced while an accessibility service is on.
			if (!App.IsAccessibilityServiceIsOn())
				_entryValue.Focus ();
		}

		protected override object getFieldValueFromTemplate () {
			var tStrNumber = _entryValue.Value;
			// Null or blank string values yield null; anything else is converted, e.g. 12.5m
			// becomes 12.5.
			if (tStrNumber != null && (!(tStrNumber is string) || !string.IsNullOrWhiteSpace((string) tStrNumber)))
				return System.Convert.ToDouble(tStrNumber);
			return null;
		}
	}
}
