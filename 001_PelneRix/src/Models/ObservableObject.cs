/*
 * Base for model objects that raise PropertyChanging before and PropertyChanged after a field
 * really changes, with the property name taken from the calling member.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace PelneRix.Models
{
    public abstract class ObservableObject : INotifyPropertyChanged, INotifyPropertyChanging
    {
        public event PropertyChangedEventHandler PropertyChanged;
        public event PropertyChangingEventHandler PropertyChanging;

        virtual protected bool setProperty<T>(ref T pField, T pValue, [CallerMemberName] string pPropertyName = null)
        {
            // Compares with T's default equality comparer, so assigning an equal value raises no
            // events and returns false.
            if (EqualityComparer<T>.Default.Equals(pField, pValue))
            {
                return false;
            }

            // Changing handlers run while the field still holds the old value, and Changed
            // handlers run after it holds the new one.
            notifyPropertyChanging(pPropertyName);
            pField = pValue;
            notifyPropertyChanged(pPropertyName);
            return true;
        }

        virtual protected void notifyPropertyChanged([CallerMemberName] string pPropertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(pPropertyName));
        }

        virtual protected void notifyPropertyChanging([CallerMemberName] string pPropertyName = null)
        {
            PropertyChanging?.Invoke(this, new PropertyChangingEventArgs(pPropertyName));
        }
    }
}
