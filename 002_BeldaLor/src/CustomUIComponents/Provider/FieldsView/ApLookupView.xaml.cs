/*
 * Turns a lookup control into a provider field. The constructor ties the lookup to a field id, and
 * the base-class hooks read the selected id, open the lookup and clear it. When the lookup reports
 * a new value, apLookupValueChanged copies its id and description into the field model.
 */
using BeldaLor.CustomUIComponents.Lookup;
using BeldaLor.CustomUIComponents.Provider;
using BeldaLor.Helpers;
using BeldaLor.Pages.PopUp;
using PelneRix.Buffer;
using PelneRix.Models;
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace BeldaLor.CustomUIComponents.Provider.FieldsView
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ApLookupView : ApProviderFieldBase
    {
		public ApLookupView(int fieldId)
        {
            InitializeComponent();
            // Named XAML elements are assigned inside InitializeComponent, so lookup can only be
            // configured after that call.
            lookup.CdiCampo = fieldId;
        }

        protected override Object getFieldValueFromTemplate()
		{
			return lookup.lookupId;
		}

		/// <summary>
		/// No popup content is built here, because openSetValuePopUp lets the lookup open its own
		/// picker.
		/// </summary>
		protected override View getTemplateContentForSetValuePopup(Popup pPopup)
		{
			return null;
		}

		protected override void focus()
		{
		}

		protected override void openSetValuePopUp(Object pSender)
		{
			lookup.openLookup(pSender);
		}

		private void apLookupValueChanged(object pSender, ApLookupValueChangedEventArgs pE)
		{
			// Writes both description and id so that the model's displayed text and its stored
			// value stay in step.
			ApLookupApProviderFieldModel lookupField = providerField as ApLookupApProviderFieldModel;
			lookupField.lookupDescription = pE.lookupValue.description;
			lookupField.fieldValue = pE.lookupValue.id;
        }

        public void SetValue(int id, string desc, bool propagate = true)
        {
            lookup.setValue(id, desc, propagate);
        }

        public void SetValue(Object id, string desc, bool propagate = true)
        {
            lookup.setValue(id, desc, propagate);
        }

		public override void ClearValue(object sender, EventArgs e)
		{
            // The lookup is cleared before the base clear runs.
            lookup.clear(true);
			base.ClearValue(sender, e);
		}

		/// <summary>
		/// Lets the provider service add its filter for this field to the init buffer, and skips
		/// this when no service is set.
		/// </summary>
		public void onGridInitBeforeParams(RPCBuffer pInitBuffer, int CdiCampo)
		{
            if (this.providerField.providerService != null)
            {
                this.providerField.providerService.GetLookupFilter(pInitBuffer, CdiCampo);
            }
		}
	}
}
