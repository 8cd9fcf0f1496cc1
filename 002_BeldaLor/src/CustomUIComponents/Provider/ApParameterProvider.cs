/*
 * Turns the parameters held in a RemoteParamStorage into editable field models, fills them from
 * defaults and fixed values, and writes the edited values back. initialize rejects a missing
 * storage and then builds the fields on a background task. The field loop itself is posted to the
 * main thread, so it runs there and not inside the task. saveData copies each field's value into
 * the parameter of the same name. The ConScope field decides whether three named parameters are
 * shown, and that choice is made again both while the fields are built and whenever that field's
 * value changes.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using PelneRix;
using PelneRix.Buffer;
using PelneRix.BufferRecord;
using PelneRix.RemoteComponents;
using Xamarin.Forms;
using static PelneRix.RemoteComponents.RemoteParamStorage;

namespace BeldaLor.CustomUIComponents.Provider
{
    public class ApParameterProvider : ApProvider
    {
        /// <summary>
        /// Two-way bindable so the storage can be supplied by binding; its default is null, which
        /// initialize rejects.
        /// </summary>
        public static readonly BindableProperty reportParamsDataProperty =
            BindableProperty.Create("reportParamsData", typeof(RemoteParamStorage), typeof(ApParameterProvider), null, BindingMode.TwoWay);
        private const string CON_SCOP_PARAM_NAME = "ConScope";
        private const string TRANSACTION_LOG_PARAM_NAME = "LogTransacao";
        private const string LPC_PROCESS_PARAM_NAME = "ProcessoLPC";
        private const string PAYMENT_SELECTED_PARAM_NAME = "PagamentoSelecionado";
        /// <summary>
        /// Holds the field built from the parameter named ConScope, or null when no such parameter
        /// exists; both the visibility filter and the change handler read it.
        /// </summary>
        private ApProviderFieldModel _conScopeField;

        /// <summary>
        /// Maps a parameter name to a fixed value; every parameter listed here is hidden, and the
        /// value "*" hides it without replacing its default.
        /// </summary>
        public Dictionary<string, string> fixedParameters;

        public RemoteParamStorage reportParamsData
        {
            get { return (RemoteParamStorage)GetValue(reportParamsDataProperty); }
            set { SetValue(reportParamsDataProperty, value); }
        }

        public ApParameterProvider() : base()
        {
            // Value changes reported by the base class reach providerFieldValueChanged, which
            // reacts only to the ConScope field.
            fieldValueChanged += providerFieldValueChanged;
        }

        public override Task initialize()
        {
            // The check runs synchronously, so a missing storage throws before any task is
            // started.
            if (reportParamsData == null)
            {
                throw new Exception("reportParamsData can't be null.");
            }
            return Task.Run(() =>
            {
                navbarVisible = false;

                buildProviderFields();

                _initialized = true;
            });
        }

        public override Task<(bool, string)> saveData()
        {
            return Task.Run(() =>
            {
                // Every field was built from a parameter of the same name, so each lookup targets
                // an existing parameter; hidden and fixed-value fields are written back too, and
                // the result is always (true, "").
                foreach (ApProviderFieldModel i in _providerFields)
                {
                    reportParamsData.getParam(i.name).informedValue = i.fieldValue;
                }

                return (true, "");
            });
        }

        protected override void buildProviderFields()
        {
            // The parameters are read on the calling thread, while the loop below is queued to the
            // main thread.
            ParamItem[] paramsData = reportParamsData.getAllParams();

            Device.BeginInvokeOnMainThread(() =>
            {
                foreach (ParamItem i in paramsData)
                {
                    ApProviderFieldModel providerField = getApProviderFieldInstance(i);

                    // The fixed value and hidden flag are applied before the change handler is
                    // attached and before the visibility decision below.
                    checkForFixedValue(ref providerField);

                    providerField.valueChanged += getFieldChangedEvent();

                    if (CON_SCOP_PARAM_NAME.Equals(providerField.name))
                    {
                        _conScopeField = providerField;
                    }

                    _providerFields.Add(providerField);
                    // While ConScope is unseen or not an int, only the field's own isVisible flag
                    // decides whether it is shown.
                    if (_conScopeField == null || !(_conScopeField.fieldValue is int))
                    {
                        if (providerField.isVisible)
                        {
                            _visibleProviderFields.Add(providerField);
                        }
                    }
                    else
                    {
                        // Once the scope field has been seen with an integer value, every later parameter rebuilds the
                        // visible list from all fields added so far. Fields that come before the
                        // scope field are added by their isVisible flag until then.
                        handleConScopValue(_conScopeField);
                    }

                    // Runs once per parameter, after the field has been added and the visible list
                    // updated.
                    doLateBind();
                }
            });
        }

        private void checkForFixedValue(ref ApProviderFieldModel pField)
        {
            string fixedValue;
            if (fixedParameters != null && fixedParameters.TryGetValue(pField.name, out fixedValue))
            {
                // "*" keeps whatever default the model already holds but still falls through to
                // hide the field.
                if (!fixedValue.Equals("*", StringComparison.InvariantCultureIgnoreCase))
                {
                    if (pField is ApLookupApProviderFieldModel lookupApProviderFieldModel)
                    {
                        // The Convert calls throw FormatException when the text does not match the
                        // field type, which stops the rest of the loop.
                        lookupApProviderFieldModel.fieldValue = Convert.ToInt32(fixedValue);
                    }
                    else if (pField is NumericApProviderFieldModel numericApProviderFieldModel)
                    {
                        numericApProviderFieldModel.fieldValue = Convert.ToDouble(fixedValue);
                    }
                    else if (pField is BooleanApProviderFieldModel booleanApProviderFieldModel)
                    {
                        booleanApProviderFieldModel.fieldValue = Convert.ToBoolean(fixedValue);
                    }
                    else if (pField is DateTimeApProviderFieldModel dateTimeApProviderFieldModel)
                    {
                        dateTimeApProviderFieldModel.fieldValue = Convert.ToDateTime(fixedValue);
                    }
                    else
                    {
                        pField.fieldValue = fixedValue;
                    }
                }

                pField.isVisible = false;
            }
        }

        /// <summary>
        /// Builds an id/description buffer from comma-separated "name=value" pairs with quotes
        /// stripped. For example "A=1,B=x" gives (1, "A") and, because "x" is not an int, (1, "x -
        /// B") using the entry index as id, so ids can repeat. An entry without '=' throws
        /// IndexOutOfRangeException.
        /// </summary>
        private BindableBuffer getParamValueList(string pParamValueList)
        {
            var result = new BindableBuffer();

            result.setFieldNameAndType(0, "id", RPCFieldType.dtInteger);
            result.setFieldNameAndType(1, "description", RPCFieldType.dtString);

            string[] keyValues = pParamValueList.Replace("\"", "").Split(',');

            for(int i = 0; i < keyValues.Length; i++)
            {
                result.appendTypedRecord(null);
                string[] keyValue = keyValues[i].Split('=');
                int id;
                if (int.TryParse(keyValue[1], out id))
                {
                    result.fieldAsInt[0] = id;
                    result.fieldAsString[1] = keyValue[0];
                }
                else
                {
                    result.fieldAsInt[0] = i;
                    result.fieldAsString[1] = keyValue[1] + " - " + keyValue[0];
                }
            }

            // Orders the records by the id field.
            result.sort("id", new[] {0}, true, false, false);

            return result;
        }

        /// <summary>
        /// Lookup and value-list parameters are checked first, so they get a lookup model whatever
        /// their data type; otherwise the data type selects a numeric, boolean, date/time or text
        /// model.
        /// </summary>
        private ApProviderFieldModel getApProviderFieldInstance(ParamItem pParam)
        {
            ApProviderFieldModel providerField;
            if (pParam.isLookup || pParam.isValueList)
            {
                providerField = new ApLookupApProviderFieldModel(this, pParam.dataType);

                var lookupParam = ((ApLookupApProviderFieldModel) providerField);

                if (pParam.isLookup)
                {
                    lookupParam.lookupName = pParam.lookupClassname;

                    // The default is applied only when it is an int; any other default leaves the
                    // lookup empty.
                    if (RPCBuffer.objIsInt(pParam.defaultValue, out int unusedValue))
                    {
                        lookupParam.fieldValue = unusedValue;
                    }
                }
                else
                {
                    lookupParam.listValues = getParamValueList(pParam.valueList);

                    object parsedKey = pParam.defaultValue;
                    // The default may be an int or a numeric string, and it is used only when
                    // intFindKey finds that id in the list. The description is then read from the
                    // record that was found.
                    if (parsedKey != null && (RPCBuffer.objIsInt(parsedKey, out int key) || int.TryParse(parsedKey.ToString(), out key)) &&
                        lookupParam.listValues.intFindKey("id", new[] {key}))
                    {
                        lookupParam.fieldValue = key;
                        lookupParam.lookupDescription = lookupParam.listValues.fieldAsString[1];
                    }
                }
            }
            else if(pParam.dataType == RPCFieldType.dtInteger || 
                    pParam.dataType == RPCFieldType.dtLargeint ||
                    pParam.dataType == RPCFieldType.dtCurrency || 
                    pParam.dataType == RPCFieldType.dtExtended)
            {
                providerField = new NumericApProviderFieldModel(this, pParam.dataType);
            }
            else if(pParam.dataType == RPCFieldType.dtBoolean || 
                    pParam.dataType == RPCFieldType.dtByte)
            {
                providerField = new BooleanApProviderFieldModel(this, pParam.dataType);
            }
            else if (pParam.dataType == RPCFieldType.dtDate || 
                     pParam.dataType == RPCFieldType.dtDateTime || 
                     pParam.dataType == RPCFieldType.dtTime)
            {
                providerField = new DateTimeApProviderFieldModel(this, pParam.dataType);
            }
            else
            {
                providerField = new TextApProviderFieldModel(this, pParam.dataType);
            }

            // All fields get id 0; fields are matched by name everywhere in this class.
            providerField.id = 0;
            providerField.name = pParam.name;
            providerField.labelText = pParam.caption;
            providerField.groupName = pParam.groupingCaption;
            providerField.isVisible = pParam.visible;

            return providerField;
        }

        private void providerFieldValueChanged(ApProviderFieldModel pSender)
        {
            // Changes to any other field leave the visible list as it is.
            if (_conScopeField != null && pSender == _conScopeField)
            {
                handleConScopValue(pSender);
            }
        }

        /// <summary>
        /// Rebuilds the visible list from all fields added so far; a ConScope value that is not an
        /// int leaves the list unchanged. With value 5, LogTransacao and ProcessoLPC are shown and
        /// PagamentoSelecionado is hidden; with 7 it is the reverse; with any other value all three
        /// are hidden. These three fields ignore their isVisible flag, so a field hidden by a fixed
        /// value still appears when the scope matches.
        /// </summary>
        private void handleConScopValue(ApProviderFieldModel pField)
        {
            object fieldValue = pField.fieldValue;

            if (fieldValue is int conScopeValue)
            {
                beginEditFieldList();

                _visibleProviderFields.Clear();
                foreach (var field in _providerFields)
                {
                    if (TRANSACTION_LOG_PARAM_NAME.Equals(field.name) ||
                        LPC_PROCESS_PARAM_NAME.Equals(field.name) ||
                        PAYMENT_SELECTED_PARAM_NAME.Equals(field.name))
                    {
                        // && binds tighter than ||, so this reads as (log or LPC with scope 5) or
                        // (payment with scope 7).
                        if ((TRANSACTION_LOG_PARAM_NAME.Equals(field.name) ||
                             LPC_PROCESS_PARAM_NAME.Equals(field.name)) &&
                            conScopeValue == 5 ||
                            PAYMENT_SELECTED_PARAM_NAME.Equals(field.name) && conScopeValue == 7)
                        {
                            _visibleProviderFields.Add(field);
                        }
                    }
                    else if (field.isVisible)
                    {
                        // Fields outside the three scope-controlled names follow their own
                        // isVisible flag.
                        _visibleProviderFields.Add(field);
                    }
                }

                endEditFieldList();
            }
        }
    }
}
