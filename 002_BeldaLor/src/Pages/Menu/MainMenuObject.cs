/*
 * Describes one menu entry that opens a page type, carrying server context and class names, object
 * and transaction ids, a parameter and optional constructor arguments.
 */
using PelneRix.RemoteComponents.WorkArea;
using System;

namespace BeldaLor.Pages.Menu
{
    public class MainMenuObject : MainMenuItemBase
    {
        public string serverContext { get; set; } = "";
        public string serverClass { get; set; } = "";
        public int objectId { get; set; }
        public Type targetType { get; set; }
        public override bool enabled { get; set; }
        public override bool visible { get => enabled; set => enabled = value; }
        public object parameter { get; set; }
        public int transactionId { get; set; }
        public object[] targetTypeConstructorParams { get; set; }
        public ObjectAllowed ownerObject { get; private set; }


        /// <summary>
        /// The defaults make a new entry disabled and pointing at EmptyPage, with an empty-string
        /// parameter and transaction 0.
        /// </summary>
        public MainMenuObject()
        {
            targetType = typeof(MainAppPage.EmptyPage);
            enabled = false;
            parameter = string.Empty;
            transactionId = 0;
        }

        /// <summary>
        /// Chains to the parameterless constructor so those defaults still apply, and this is the
        /// only place where ownerObject can be set.
        /// </summary>
        public MainMenuObject(ObjectAllowed pOwnerObject)
            : this()
        {
            ownerObject = pOwnerObject;
        }

       
        public override string ToString()
        {
            return $"Id: {objectId} - Name: {title}";
        }
    }
}
