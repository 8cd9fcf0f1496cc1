/*
 * Event data for a changed lookup value, packing the given id and description into one
 * ApLookupTuple exposed as lookupValue.
 */
using System;
using PelneRix;
using PelneRix.Models;

#nullable enable
namespace BeldaLor.CustomUIComponents.Lookup {
	public class ApLookupValueChangedEventArgs : EventArgs {
		public ApLookupTuple lookupValue { get; private set; }

		public ApLookupValueChangedEventArgs(int pId, string pDescripton)
		{
			this.lookupValue = new ApLookupTuple(pId, pDescripton);
		}
	}
}
