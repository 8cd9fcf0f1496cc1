/*
 * Declares a callback that takes an ApProviderFieldModel and an Int32 index and returns a Boolean.
 */
using System;
namespace BeldaLor.CustomUIComponents.Provider
{
    public delegate Boolean OnAddVisibleField(ApProviderFieldModel fieldModel, Int32 index);
}
