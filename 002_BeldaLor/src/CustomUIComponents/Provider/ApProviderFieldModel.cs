/*
 * Observable models for one editable provider field, bound to a view through change notifications.
 * The base class keeps the value in the bound record's column named by name, and falls back to a
 * private value when that buffer has no such column. While a new record is inserted, an unset
 * field reads as its default. Setting the value writes it to the record and updates the service's
 * null-status map. It also clears the consistency flags, recomputes the border colour, and
 * notifies every derived display property (null-ness, colour, opacity, clearability, accessibility
 * text). A fieldValue notification is passed on through valueChanged unless the owner is editing
 * internally. Subclasses add their own settings and value handling: decimals, text length and
 * mask, date formatting, lookup descriptions kept in step with the service and view, and blob
 * fetching.
 */
using PelneRix.Buffer;
using PelneRix.BufferRecord;
using PelneRix.Utils;
using BeldaLor.Helpers;
using Newtonsoft.Json.Serialization;
using System;
using System.Runtime.CompilerServices;
using System.Windows.Input;
using Xamarin.Forms;
using Buff = PelneRix.Buffer.RPCBuffer;

namespace BeldaLor.CustomUIComponents.Provider
{
	public delegate void ProviderFieldValueChanged(ApProviderFieldModel pModel);

	public abstract class ApProviderFieldModel : PelneRix.Models.ObservableObject
	{
		private int _id;
		private string _name = "";
		private string _labelText = "";
		private string _groupName = "";
		/// <summary>
		/// The placeholder is also treated as empty: a string value equal to it makes
		/// fieldValueIsNull true.
		/// </summary>
		private string _placeholderText = Translation.getValueFromResource("FillData");
		private int _groupId;
		private bool _isVisible;
		private object _defaultFieldValue;
		private int _tipoCampo;
		private string _selectorIcon = "\uF054";
		private Color _borderColor = Color.Transparent;
		public string _accessibilityHelpName = "";
		private double _opacity = 1;

		private FieldsView.ApProviderFieldBase _templateFieldView;
		/// <summary>
		/// Written on every set, so the model keeps its value even when the record has no matching
		/// column.
		/// </summary>
		protected object _value;
		private bool _readOnly;
		private bool _isConditioner;
		private int _conditionedBy;
		protected RPCRecord _recordOwner;
		private bool _isModifiedByPrePreConsistency;
		private bool _isModifiedByPreConsistency;

		/// <summary>
		/// Raised from notifyPropertyChanged("fieldValue") only when an owner exists and is not in
		/// internalEditing; a model with no owner never raises it.
		/// </summary>
		public event ProviderFieldValueChanged valueChanged;
		public int id
		{
			set => setProperty(ref _id, value); get => _id;
		}
		public string name
		{
			set => setProperty(ref _name, value); get => _name;
        }
		public string labelText
		{
			set => setProperty(ref _labelText, value); get => _labelText;
		}
		public string groupName
		{
			set => setProperty(ref _groupName, value); get => _groupName;
		}
		public int groupId
		{
			set => setProperty(ref _groupId, value); get => _groupId;
		}
		public bool isVisible
		{
			set => setProperty(ref _isVisible, value); get => _isVisible;
        }
		public object defaultFieldValue
		{
			// A non-null default sets isDirty and a null one leaves isDirty unchanged; no change
			// notification is raised here.
			set
			{
                _defaultFieldValue = value;
                if (value != null)
                {
                    isDirty = true;
                }
			}
			get => _defaultFieldValue;
		}
		public bool canClear
		{
			// All four conditions must hold: the field is not read-only, its value is not null,
			// the service writes null status, and the service is in update or insert state. With
			// no provider service the field can never be cleared.
			get
			{
				bool canWrite = false;
				if (owner?.providerService != null)
				{
					canWrite = owner.providerService.writeNullStatus
						       && (owner.providerService.state == PelneRix.RemoteComponents.ApProvider.ProviderState.dsUpdate 
						           || owner.providerService.state == PelneRix.RemoteComponents.ApProvider.ProviderState.dsInsert);
				}
				return !readOnly && canWrite && !fieldValueIsNull;
			}
		}
		public int TipoCampo { get => _tipoCampo; set => setProperty(ref _tipoCampo, value); }
		/// <summary>
		/// Plain flag with no notification; the fieldValue getter reads it to choose between the
		/// default and the stored value.
		/// </summary>
		public bool isDirty { get; set; }
		public string placeholderText
		{
			set => setProperty(ref _placeholderText, value); get => _placeholderText;
		}
		public string selectorIcon
		{
			set => setProperty(ref _selectorIcon, value); get => _selectorIcon;
		}

		public FieldsView.ApProviderFieldBase TemplateFieldView { get => _templateFieldView;
            set => setProperty(ref _templateFieldView, value);
		}

        public virtual object fieldValue
		{
			set
			{
				// The record is written only when its buffer has a column with this name (index
				// above -1). For example, "" or a DateTime failing isNotNull is recorded as null
				// in nullFieldStatus.
				if (recordOwner != null && recordOwner.buffer != null && recordOwner.buffer.fieldIndexByName(name) > -1)
				{
					recordOwner[name].asVariant = value;
					if (providerService != null && providerService.writeNullStatus)
					{
						providerService.nullFieldStatus[name] = value == null || (value is string && string.IsNullOrEmpty((string)value)) || (value is DateTime && !((DateTime) value).isNotNull());
					}
				}
                _value = value;
                // Assigning null makes the field not dirty again, so the default shows again while
                // a new record is inserted.
                isDirty = value != null;
                // The flags are reset only for edits made outside the pre-pre and pre-consistency
                // passes, so values set by those passes keep their marks.
                if (providerService != null && !providerService.isPrePreConsistency && !providerService.isPreConsistency)
                {
	                isModifiedByPrePreConsistency = false;
	                isModifiedByPreConsistency = false;
	            }
                // The border is recomputed before the notifications, so listeners reading
                // borderColor see the new state.
                updateBorderColor();
				// With no argument, the caller name "fieldValue" is used, which also fires
				// valueChanged.
				notifyPropertyChanged();
				notifyPropertyChanged("fieldValueIsNull");
				notifyPropertyChanged("TextColor");
				notifyPropertyChanged("canClear");
				notifyPropertyChanged("opacity");
				notifyPropertyChanged("accessibilityHelpName");
			}
			get
			{
				// A field that has not been set shows its default only while a new record is
				// inserted; an opened record shows what it holds.
				if (!isDirty && providerService != null && providerService.state == PelneRix.RemoteComponents.ApProvider.ProviderState.dsInsert)
				{
					return defaultFieldValue;
                }
				
				// When not showing a default, the record column takes precedence over the backing
				// value; _value is used only when no such column exists.
				if (recordOwner != null && recordOwner.buffer != null && recordOwner.buffer.fieldIndexByName(name) > -1)
				{
					return recordOwner[name].asVariant;
                }

				return _value;
            }
		}
		public virtual string fieldValueFmt => fieldValue?.ToString();
        public virtual void clear()
		{
			fieldValue = null;
		}
		public virtual bool fieldValueIsNull
		{
			get
			{
				var val = fieldValue;
				if (val == null) return true;
				// The null-status map is consulted only when the service writes null status;
				// otherwise only the value itself decides.
				var isNull = providerService != null && providerService.writeNullStatus && providerService.nullFieldStatus[name];
				isNull |= val is string s && (string.IsNullOrEmpty(s) || s.Equals(_placeholderText)) || val is DateTime d && !d.isNotNull();
				// For lookups, any value converting to 0 or less is null. A value that fails to
				// convert leaves lookupVal true, so it also counts as null: 0 gives null, 5 gives
				// not null, "abc" gives null.
				if (this is ApLookupApProviderFieldModel)
				{
					var lookupVal = true;
					try
					{
						var val1 = Convert.ToInt32(val);
						lookupVal = lookupVal && (val1 <= 0);
					}
					catch { }
					isNull |= lookupVal;
				}
				// An empty byte array counts as null only for StreamApProviderFieldModel and its
				// subclasses, not for a plain blob model.
				isNull |= this is StreamApProviderFieldModel && val is byte[] b && b.Length < 1;
				return isNull;
			}
		}
		public bool readOnly
		{
			set => setProperty(ref _readOnly, value);
			// A read-only owner overrides the field: setting false does not make the field
			// editable while owner.isReadOnly is true.
			get => _readOnly || owner != null && owner.isReadOnly;
        }
		/// <summary>
		/// Both resource keys must exist and hold Color values, or the cast fails.
		/// </summary>
		public Color TextColor => (Color)(fieldValueIsNull ? Application.Current.Resources["SubItemTextColor"] : Application.Current.Resources["SubTitleTextColor"]);
        public bool isConditioner
		{
			set => setProperty(ref _isConditioner, value); get => _isConditioner;
		}

		public int conditionedBy
		{
			set => setProperty(ref _conditionedBy, value); get => _conditionedBy;
		}
		public string accessibilityHelpName
		{
			get
			{
				// The text is the label plus the state. A boolean that is null or false reads as
				// deactivated, so "Active" holding true gives "Active, " plus the activated text.
				// Dates use the formatted value, and empty fields read the placeholder.
				switch (dataType)
				{
					case RPCFieldType.dtBoolean:
						return labelText + ", " + (fieldValueIsNull || !(bool)fieldValue
							? Translation.getValueFromResource("DeactivatedStatusToggleButton")
							: Translation.getValueFromResource("ActivatedStatusToggleButton"));
					case RPCFieldType.dtDateTime:
                    case RPCFieldType.dtTime:
	                case RPCFieldType.dtDate:
		                if (!fieldValueIsNull)
		                {
			                return labelText + ", " + fieldValueFmt;
		                }
		                return labelText + ", " + placeholderText;
					default:
						return labelText + ", " + (!fieldValueIsNull ? fieldValue?.ToString() : placeholderText);
				}
			}
			set => setProperty(ref _accessibilityHelpName, value);
		}
		public double opacity
		{
			set => setProperty(ref _opacity, value);
			get
			{
				// An empty field is drawn at half the set opacity, for example 1 becomes 0.5.
				if (fieldValueIsNull)
					return _opacity * 0.5;
				return _opacity;
			}
		}
		public virtual RPCRecord recordOwner
		{
			// Binding a different record changes every derived value, so each dependent property
			// is re-notified.
			set
			{
				_recordOwner = value;
				notifyPropertyChanged();
				notifyPropertyChanged("fieldValue");
				notifyPropertyChanged("fieldValueIsNull");
				notifyPropertyChanged("TextColor");
				notifyPropertyChanged("fieldValueFmt");
				notifyPropertyChanged("canClear");
				notifyPropertyChanged("opacity");
				notifyPropertyChanged("accessibilityHelpName");
			}
			get => _recordOwner;
		}
        public PelneRix.RemoteComponents.ApProvider.IApProviderService providerService { get; set; }
		public RPCFieldType dataType { get; }
		public ApProvider owner { get; }
		public ICommand closePopupCommand { get; protected set; }

		public ApProviderFieldModel(ApProvider pOwner, RPCFieldType pDataType)
		{
            this.dataType = pDataType;
			this.owner = pOwner;
            // The service is taken from the owner once, here; a null owner leaves it null, which
            // disables the insert-default, null-status and consistency-flag logic.
            providerService = pOwner?.providerService;
			// Running the command with a parameter assigns it as the field value; the base class
			// always allows execution, and subclasses may override both methods.
			closePopupCommand = new Command<object>(setFieldValue, canExecuteClosePopup);
		}

		#region command methods

		protected virtual void setFieldValue(object pValue)
		{
			fieldValue = pValue;
		}
		protected virtual bool canExecuteClosePopup(object pValue)
		{
			return true;
		}
		#endregion
		protected override void notifyPropertyChanged([CallerMemberName] string pPropertyName = null)
		{
			base.notifyPropertyChanged(pPropertyName);
			if ("fieldValue".Equals(pPropertyName) && owner != null && !owner.internalEditing)
			{
				valueChanged?.Invoke(this);
			}
		}
		public void notifyReadOnlyChange()
		{
			notifyPropertyChanged("readOnly");
		}
		public void notifyVisibilityChange()
		{
			notifyPropertyChanged("isVisible");
		}
		public override string ToString()
		{
			return $"Field .Net class name: {base.ToString()} \nField name: {name}";
		}

		public virtual void updateFieldValue()
		{
			// providerService is dereferenced without a check, so it must be set before this is
			// called.
			fieldValue = providerService.getFieldValueFromRecordsData(name);
			notifyPropertyChanged("fieldValue");
			notifyPropertyChanged("accessibilityHelpName");
		}

		public Color borderColor
		{
			get => _borderColor;
			set
			{
				setProperty(ref _borderColor, value);
			}
		}

		private bool _isRequired;

		public bool isRequired
		{
			get => _isRequired;
			set => _isRequired = value;
		}

		public virtual void updateBorderColor()
        {
			// Only a null value turns the border red: a required text field holding "" stays
			// transparent. Changing isRequired does not update the border until this runs again.
			borderColor = fieldValue == null && isRequired ? Color.Red : Color.Transparent;
			notifyPropertyChanged("borderColor");
        }

		public bool isModifiedByPrePreConsistency
        {
            get => _isModifiedByPrePreConsistency;
            set
            {
                _isModifiedByPrePreConsistency = value;
                notifyPropertyChanged();
            }
        }

		public bool isModifiedByPreConsistency
		{
			get => _isModifiedByPreConsistency;
			set
			{
				_isModifiedByPreConsistency = value;
				notifyPropertyChanged();
            }
		}
    }

	public class NumericApProviderFieldModel : ApProviderFieldModel
	{
		private int _decimalSize;
		public int decimalSize
		{
			set => setProperty(ref _decimalSize, value); get => _decimalSize;
		}
		public NumericApProviderFieldModel(ApProvider pOwner, RPCFieldType pDataType) : base(pOwner, pDataType)
		{

		}
	}

    public class BooleanApProviderFieldModel : ApProviderFieldModel
	{
		public BooleanApProviderFieldModel(ApProvider pOwner, RPCFieldType pDataType) : base(pOwner, pDataType)
		{

		}

		public override void clear()
		{
			// The field ends up null because base.clear assigns null; the 0 goes through the
			// setter first, so the record and listeners see 0 before null.
			fieldValue = 0;
		    base.clear();
		}
	}

    public class DateTimeApProviderFieldModel : ApProviderFieldModel
	{
		public override object fieldValue
		{
			set
			{
				base.fieldValue = value;
				notifyPropertyChanged("fieldValueFmt");
			}
			// This getter skips the base default-on-insert branch. It returns the record column
			// only when its DateTime passes isNotNull, and otherwise returns _value.
			get
			{
				if (recordOwner != null && recordOwner.buffer != null && recordOwner.buffer.fieldIndexByName(name) > -1 && recordOwner[name].asDateTime.isNotNull())
					return recordOwner[name].asDateTime;

				return _value;
			}
		}
		/// <summary>
		/// Standard format strings are used: "T" for time, "d" for date. A date-time at midnight
		/// shows the date only, so 00:00:00 gives "d" and 10:30 gives "G".
		/// </summary>
		public override string fieldValueFmt
		{
			get
			{
				object val;
				if ((val = fieldValue) is DateTime d)
				{
					switch (dataType)
					{
						case RPCFieldType.dtTime:
							return d.ToString("T");
                        case RPCFieldType.dtDate:
							return d.ToString("d");
                        default:
	                        return d.ToString(d.TimeOfDay.TotalSeconds > 0
		                        ? "G"
		                        : "d");
					}
				}
				
				return val?.ToString();
			}
		}

		public DateTimeApProviderFieldModel(ApProvider pOwner, RPCFieldType pDataType) : base(pOwner, pDataType)
		{
			selectorIcon = "\uF133";
		}
	}

    public class TextApProviderFieldModel : ApProviderFieldModel
	{
		private int _maxLen;
		private string _mask;
		
		public int maxLen
		{
			set => setProperty(ref _maxLen, value); get => _maxLen;
		}
		public string mask
		{
			set => setProperty(ref _mask, value); get => _mask;
		}

		public TextApProviderFieldModel(ApProvider pOwner, RPCFieldType pDataType) : base(pOwner, pDataType)
		{
		}
	}

    public class ApLookupApProviderFieldModel : ApProviderFieldModel
	{
		private string _lookupName = "";
		private string _context = "";
		private string _lookupDescription = "";
		private BindableBuffer _listValues;
		public string lookupName
		{
			set
			{
				setProperty(ref _lookupName, value);
				notifyPropertyChanged("searchVisible");
			}
			get => _lookupName;
		}
		public string context
		{
			set => setProperty(ref _context, value); get => _context;
		}
		public string lookupDescription
		{
			// Each change is pushed to the service's description store and to an attached lookup
			// view, so the text shown there follows the model.
			set
			{
				setProperty(ref _lookupDescription, value);
				providerService?.setFieldLookupDescription(name, value);
				notifyPropertyChanged("lookupDescription");
				if (TemplateFieldView is FieldsView.ApLookupView fieldView)
				{
					fieldView.SetValue(-1, value, false);
				}
			}
			get => _lookupDescription;
		}
		public override RPCRecord recordOwner
		{
			// The description is read into the backing field directly, so rebinding a record does
			// not write it back to the service or the view.
			set
			{
				base.recordOwner = value;
				_lookupDescription = providerService?.getFieldLookupDescription(name);
				notifyPropertyChanged("lookupDescription");
            }
		}
		public BindableBuffer listValues
		{
			set
			{
				setProperty(ref _listValues, value);
				notifyPropertyChanged("searchVisible");
			}
			get => _listValues;
		}
		/// <summary>
		/// The search is shown only for a named lookup without preloaded values: lookupName "X"
		/// with listValues null gives true, and once listValues is set it gives false.
		/// </summary>
		public bool searchVisible => listValues == null && !string.IsNullOrWhiteSpace(lookupName);
		public override object fieldValue
		{
			set
			{
				base.fieldValue = value;
				if (TemplateFieldView is FieldsView.ApLookupView fieldView)
				{
					fieldView.SetValue(value, lookupDescription, false);
				}
			}
			get => base.fieldValue;
		}

		public ApLookupApProviderFieldModel(ApProvider pOwner, RPCFieldType pDataType) : base(pOwner, pDataType)
		{

		}

		/// <summary>
		/// A lookup value of 0 clears the view instead of assigning a value. With no service,
		/// lookupV is null, the comparison with 0 is false, and fieldValue is set to null.
		/// </summary>
		public override void updateFieldValue()
		{
			lookupDescription = providerService?.getFieldLookupDescription(name);
			var lookupV = providerService?.getFieldLookupValue(name);
			if (lookupV == 0)
			{
				if (TemplateFieldView is FieldsView.ApLookupView fieldView)
				{
                    fieldView.ClearValue(this, null);
				}
			}
			else
			{
				fieldValue = providerService?.getFieldLookupValue(name);
			}

			notifyPropertyChanged("lookupDescription");
			notifyPropertyChanged("fieldValue");
			notifyPropertyChanged("accessibilityHelpName");
		}
	}

    public class BlobApProviderFieldModel : ApProviderFieldModel
	{
		public int blobType { get; set; }
		public override object fieldValue
		{
			set => base.fieldValue = value;
			get
			{
				// Without a bound record this returns the backing value and ignores the insert
				// default. With a record, the column is read without checking that it exists.
				if (recordOwner == null)
					return _value;

				var fld = recordOwner[name];
				// For these codes an uncached blob starts a fetch; the callback re-notifies the
				// value and its derived properties so views read again once data arrives.
				if (blobType == 14 || blobType == 15 || blobType == 17 || blobType == 18)
				{
					if (owner?.providerService != null)
					{
						if (!(owner?.providerService.blobIsCached(fld) ?? false))
						{
							owner?.providerService.fetchBlob(fld, null, (f, d) =>
                            {
                                notifyPropertyChanged("fieldValue");
                                notifyPropertyChanged("fieldValueIsNull");
                                notifyPropertyChanged("TextColor");
                                notifyPropertyChanged("canClear");
                                notifyPropertyChanged("opacity");
                                notifyPropertyChanged("accessibilityHelpName");
                            });
						}
					}
				}
				// Codes 15 and 17 return the column's text when it is not blank; every other case
				// returns the raw variant.
				return (blobType.Equals(15) || blobType.Equals(17))
				       && !string.IsNullOrWhiteSpace(fld.asString) ? (object)fld.asString : fld.asVariant;
			}
		}

		public BlobApProviderFieldModel(ApProvider pOwner, RPCFieldType pDataType) : base(pOwner, pDataType)
		{

		}
	}

    /// <summary>
    /// Adds no members; fieldValueIsNull checks for this type to treat an empty byte array as null.
    /// </summary>
    public class StreamApProviderFieldModel : BlobApProviderFieldModel
	{
		public StreamApProviderFieldModel(ApProvider pOwner, RPCFieldType pDataType) : base(pOwner, pDataType)
		{

		}
	}

    public class PhotoApProviderFieldModel : StreamApProviderFieldModel
	{
		public PhotoApProviderFieldModel(ApProvider pOwner, RPCFieldType pDataType) : base(pOwner, pDataType)
		{
			selectorIcon = "\uF030";
		}
	}

    public class FileApProviderFieldModel : StreamApProviderFieldModel
	{
		/// <summary>
		/// The display string set here is restored by clear().
		/// </summary>
		private string _fileName = "FillData".getDisplayString();

		public string FileName
		{
			set => setProperty(ref _fileName, value); get => _fileName;
		}

		public override void clear()
		{
			base.clear();
			FileName = "FillData".getDisplayString();
		}

		public FileApProviderFieldModel(ApProvider pOwner, RPCFieldType pDataType) : base(pOwner, pDataType)
		{
			selectorIcon = "\uF15B";
		}

		
	}
}
