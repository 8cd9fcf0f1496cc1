/*
 * Builds one field model from a provider header record. It reads the record's lookup name and
 * numeric data type, picks a model subclass from them, and sets that subclass's own settings. It
 * then copies the shared header values onto the model: id, name, caption, group, visibility,
 * conditioning and default. Each model gets the generator's owner, so every field built here
 * shares one ApProvider.
 */
using System;
using PelneRix.Buffer;
using PelneRix.RemoteComponents.ApProvider;
using BeldaLor.Helpers;
using Xamarin.Forms;
using Mobile = PelneRix.Buffer.RPCBuffer;

namespace BeldaLor.CustomUIComponents.Provider
{
	public class ApProviderFieldGenerator
	{
		public IApProviderService provider { set; get; }
		public ApProvider owner { get; }
		public ApProviderFieldGenerator(ApProvider pOwner)
		{
			this.owner = pOwner;
	    }

		/// <summary>
		/// Branch order decides the model. A non-blank lookup name wins over any data type, so even
		/// a boolean column with a lookup becomes a lookup model. Next come the boolean, numeric
		/// and date checks on the mapped type. Raw codes 15/17, 14/99 and 18 reach their branches
		/// only when the mapping puts them in none of those groups. Anything left over becomes a
		/// text model with a size and mask.
		/// </summary>
		public ApProviderFieldModel getApProviderFieldInstance(RPCRecord pRec)
		{
			ApProviderFieldModel providerField;
			string lookupName = pRec["providerHeaderLookupName"].asString;
			int fType = (int)pRec["providerHeaderDataType"].asInteger;
			// The raw fType is kept beside the mapped type because the later branches, blobType
			// and TipoCampo all use the raw code.
			RPCFieldType flType = Mobile.tallarioToRpcFieldType(fType);
			if (!String.IsNullOrWhiteSpace(lookupName))
			{
				providerField = new ApLookupApProviderFieldModel(owner, flType)
				{
					lookupName = lookupName,
					context = owner?.serverContext
				};
			}
			else if (flType == RPCFieldType.dtBoolean)
			{
				providerField = new BooleanApProviderFieldModel(owner, flType);
			}
			else if (flType.isAllIntType() || flType.isFloatType())
			{
				providerField = new NumericApProviderFieldModel(owner, flType)
				{
					decimalSize = (int)pRec["providerHeaderDecimal"].asInteger
				};
			}
			else if (flType.isDateType())
			{
				providerField = new DateTimeApProviderFieldModel(owner, flType);
			}
			else if (fType == 15 || fType == 17)
			{
				providerField = new BlobApProviderFieldModel(owner, flType){
						blobType = fType
					};
			}
			else if (fType == 14 || fType == 99)
			{
				providerField = new PhotoApProviderFieldModel(owner, flType){
					blobType = fType
				};
			}
			else if (fType == 18)
			{
				providerField = new FileApProviderFieldModel(owner, flType){
					blobType = fType
				};
			}
			else
			{
				providerField = new TextApProviderFieldModel(owner, flType)
				{
					maxLen = (int)pRec["providerHeaderSize"].asInteger,
					mask = pRec["providerHeaderMask"].asString
				};
			}

			// These values are set after construction so every subclass gets them the same way.
			// Assigning a non-null defaultFieldValue also sets isDirty through its setter.
			providerField.id = (int)pRec["providerHeaderFieldId"].asInteger;
			providerField.name = pRec["providerHeaderFieldName"].asString;
			providerField.labelText = pRec["providerHeaderFieldCaption"].asString;
			providerField.groupName = pRec["providerHeaderGroupCaption"].asString;
			providerField.groupId = (int)pRec["providerHeaderGroupId"].asInteger;
			providerField.isVisible = pRec["providerHeaderVisible"].asBoolean;
			providerField.isConditioner = pRec["providerHeaderIsConditioner"].asBoolean;
			providerField.conditionedBy = (int)pRec["providerHeaderConditionedBy"].asInteger;
			providerField.defaultFieldValue = pRec["providerHeaderDefaultValue"].asVariant;
			providerField.TipoCampo = fType;
			return providerField;
		}
	}
}
