/*
 * Binding converter that turns a string value into a photo-status label; converting back yields
 * only a new empty object.
 */
using System;
using System.Globalization;
using Xamarin.Forms;

namespace BeldaLor.CustomUIComponents.Provider.FieldsView {
    public class ChangeFieldValueBlob : IValueConverter {

        public object Convert(object pValue, Type pTargetType, object pParameter, CultureInfo pCulture) {
            // Null passes the cast but differs from "", so it counts as provided.
            if ((string)pValue == "") {
                return "Foto não Informada";
            } else {
                return "Foto Informada";
            }
        }

        public object ConvertBack(object pValue, Type pTargetType, object pParameter, CultureInfo pCulture) {
            return new object();
        }
    }
}
