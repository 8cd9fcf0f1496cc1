/*
 * Builds the view for each provider field item, choosing the view class from the runtime type of
 * the field model. It binds the shared popup-close command and border colour, then stores the view
 * back on the model. Templates are cached by field id, so a field that was already rendered gets
 * the same view again. Fields with id 0 are never cached and get a new view each time.
 */
using BeldaLor.CustomUIComponents.Provider.FieldsView;
using System.Collections.Generic;
using Xamarin.Forms;

namespace BeldaLor.CustomUIComponents.Provider
{
    public class ProviderFieldTemplateSelector : DataTemplateSelector
    {
        protected override DataTemplate OnSelectTemplate(object pItem, BindableObject pContainer)
        {
            ApProviderFieldModel providerField = pItem as ApProviderFieldModel;

            //Ap Providers fields have a unique id. If an ap provider already was rendered, we reuse the view
            if (providerField.id == 0 || !_templatesCache.TryGetValue(providerField.id, out DataTemplate template))
            {
                // The lookup model is tested before the other types, and it is the only view given
                // its id and initial value and description directly instead of through bindings.
                ApLookupApProviderFieldModel lookupFieldModel = pItem as ApLookupApProviderFieldModel;
                ApProviderFieldBase fieldView;

                if (lookupFieldModel != null)
                {
                    fieldView = new ApLookupView(providerField.id);
                    ((ApLookupView)fieldView).SetValue(lookupFieldModel.fieldValue, lookupFieldModel.lookupDescription, false);
                }
                else if (pItem is BooleanApProviderFieldModel)
                    fieldView = new BooleanView();
                else if (pItem is DateTimeApProviderFieldModel)
                {
                    fieldView = new DateTimeView();
                    // Binds isTime from the binding context, so the same view class can show
                    // either a time or a date.
                    fieldView.SetBinding(DateTimeView.isTimeProperty, new Binding("isTime"));
                }
                else if (pItem is NumericApProviderFieldModel)
                    fieldView = new NumericView();
                else if (pItem is PhotoApProviderFieldModel)
                    fieldView = new BlobImageView();
                else if (pItem is FileApProviderFieldModel)
                    fieldView = new FileView();
                else if (pItem is BlobApProviderFieldModel)
                    fieldView = new BlobTextView();
                else
                    fieldView = new TextView();

                // These two bindings are applied to every field view whatever its type, after the
                // type-specific setup above.
                fieldView.SetBinding(ApProviderFieldBase.closePopupCommandProperty, new Binding("closePopupCommand"));
                fieldView.SetBinding(ApProviderFieldBase.borderColorProperty, new Binding("borderColor"));

                // The model keeps a reference to its own view, so code that holds only the model
                // can reach the rendered control.
                providerField.TemplateFieldView = fieldView;

                // The factory returns the same fieldView instance each time it runs, so the view
                // is reused rather than rebuilt.
                template = new DataTemplate(() => fieldView);

                //only cache if id != 0
                if (providerField.id != 0)
                    _templatesCache.Add(providerField.id, template);
            }

            return template;
        }

        /// <summary>
        /// Keyed by field id and only ever added to, so cached views live as long as this selector.
        /// </summary>
        Dictionary<int, DataTemplate> _templatesCache = new Dictionary<int, DataTemplate>();
    }
}
