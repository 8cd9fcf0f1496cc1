/*
 * Holds the display data for workflow transaction buttons, an attachment button that carries a
 * file list, and a child workflow form reference. A button's icon and colour can be read or
 * written together as a character plus hex colour string. Equality and hashing both use the same
 * four fields, id, icon, colour and description, so equal buttons hash equal.
 */
using PelneRix.Models;
using System.Collections.Generic;
using Xamarin.Forms;
using XamarinUtils.Color;

namespace BeldaLor.CustomUIComponents.Provider.WorkFlow
{
    public class TransactionButton
    {
        public int transactionId { get; set; }

        /// <summary>
        /// The setter parses the colour, so ('x', "#FF0000") sets icon 'x' and iconColor to red.
        /// The getter turns the stored Color back into a hex string.
        /// </summary>
        public (char icon, string hexColor) iconTuple
        {
            get { return (icon, iconColor.toHex()); }
            set
            {
                icon = value.icon;
                iconColor = Color.FromHex(value.hexColor);
            }
        }

        public char icon { get; set; }
        public Color iconColor { get; set; }
        public string description { get; set; }
        public bool disableRemarks { get; set; }
        public bool remarksRequired { get; set; }


        public override bool Equals(object pObj)
        {
            TransactionButton btnTransaction = pObj as TransactionButton;
            // disableRemarks and remarksRequired are left out, so buttons that differ only in
            // those flags compare equal.
            return btnTransaction != null && transactionId == btnTransaction.transactionId && icon == btnTransaction.icon && EqualityComparer<Color>.Default.Equals(iconColor, btnTransaction.iconColor) && description == btnTransaction.description;
        }

        public override int GetHashCode()
        {
            // Multiply-and-add combination over the same fields that Equals compares.
            int hashCode = 912709497;
            hashCode = hashCode * -1521134295 + transactionId.GetHashCode();
            hashCode = hashCode * -1521134295 + icon.GetHashCode();
            hashCode = hashCode * -1521134295 + EqualityComparer<Color>.Default.GetHashCode(iconColor);
            hashCode = hashCode * -1521134295 + EqualityComparer<string>.Default.GetHashCode(description);
            return hashCode;
        }
    }

    /// <summary>
    /// Inherits equality from TransactionButton, so the attached files play no part in Equals or
    /// GetHashCode.
    /// </summary>
    public class AttachmentButton : TransactionButton
    {
        /// <summary>
        /// Shows the file count as text, so three files give "3". files must be set before this is
        /// read.
        /// </summary>
        public string badgeValue => files.Count.ToString();
        public List<FileItem> files { get; set; }
    }

    public class ChildWorkflowForm
    {
        public int workflowFormId { get; set; }
        public string workflowFormCaption { get; set; }
    }
}
