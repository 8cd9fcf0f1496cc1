/*
 * Holds data for the pending-requests pages: a transaction button with id, icon glyph, colour,
 * caption and remarks flags, and a child workflow form pairing an id with a caption. Buttons
 * compare by value over id, icon, colour and description, so the remarks flags don't affect
 * equality or hashing.
 */
using BeldaLor.CustomUIComponents.Provider.FieldsView;
using BeldaLor.Pages.PendingRequests;
using BeldaLor_StandardLibrary.Database.ModelWorkflow;
using Lottie.Forms;
using MobileSystemsBack.DTOClasse;
using MobileSystemsBack.DTOClasse.Request;
using MobileSystemsBack.DTOClasse.TransactionClasses.RuntimeData;
using Newtonsoft.Json;
using Rg.Plugins.Popup.Services;
using Syncfusion.Pdf.Lists;
using Syncfusion.SfListView.XForms;
using System;
using System.Collections.Generic;
using WorkFlowProductiveSystem;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using XamarinUtils.Color;

namespace BeldaLor.Pages.PendingRequests {
    public class TransactionButton {
        public int transactionId { get; set; }

        /// <summary>
        /// Gets and sets icon and colour as one pair with the colour as a hex string; the setter
        /// parses it with Color.FromHex and overwrites both properties.
        /// </summary>
        public (char icon, string iconColor) iconTuple {
            get => (icon, iconColor.toHex());
            set {
                icon = value.icon;
                iconColor = Xamarin.Forms.Color.FromHex(value.iconColor);
            }
        }

        public char icon { get; set; }
        public Color iconColor { get; set; }
        public string description { get; set; }



        public bool disableRemarks { get; set; }
        public bool remarksRequired { get; set; }


        public override bool Equals(object pObj) {
            TransactionButton b = pObj as TransactionButton;
            return b != null &&
                transactionId == b.transactionId &&
                icon == b.icon &&
                EqualityComparer<Color>.Default.Equals(iconColor, b.iconColor) &&
                description == b.description;
        }

        /// <summary>
        /// Mixes the same four fields that Equals compares, so buttons that are equal also hash
        /// alike.
        /// </summary>
        public override int GetHashCode() {
            return (((unchecked((912709497 * -1521134295) + transactionId.GetHashCode()) * -1521134295 +
                icon.GetHashCode()) * -1521134295 + EqualityComparer<Color>.Default.GetHashCode(iconColor)) * -1521134295 + EqualityComparer<string>.Default.GetHashCode(description));
        }
    }

    public class ChildWorkflowForm {
        public int workflowFormId { get; set; }
        public string workflowFormCaption { get; set; }
    }
}
