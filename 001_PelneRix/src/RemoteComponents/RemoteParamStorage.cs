/*
 * Keeps parameters keyed by name, filled one RPC record at a time and written back to an RPC
 * buffer. appendFromBuffer checks the record, rejects a name already held, stamps the item with
 * the current count as its order and stores it. getAllParams copies the items and sorts them by
 * that order, and saveToBuffer writes them in that sorted order. After clear, orders start again
 * from zero.
 */
using System;
using System.Collections.Generic;

using PelneRix.Buffer;

namespace PelneRix.RemoteComponents
{
  public class RemoteParamStorage
  {
    public RemoteParamStorage()
    {
    }

    public ParamItem[] getAllParams()
    {
      // The dictionary's enumeration order is not relied on here; the sort below restores append
      // order.
      ParamItem[] array = new ParamItem[this._paramList.Count];
      int i = 0;
      foreach (ParamItem item in this._paramList.Values)
      {
        array[i++] = item;
      }
      // Items appended first, second and third carry orders 0, 1 and 2, so they come back in that
      // sequence unless a caller has since changed order.
      Array.Sort<ParamItem>(array, (ParamItem l, ParamItem r) => { return l.order.CompareTo(r.order); });
      return array;
    }

    public ParamItem getParam(string pName)
    {
      // The dictionary indexer throws KeyNotFoundException when no parameter has this name.
      return this._paramList[pName];
    }

    public ParamItem appendFromBuffer(RPCRecord pRecord)
    {
      ParamItem paramItem = new ParamItem();
      RPCRecord rpcrecord = pRecord ?? throw new ArgumentNullException("pRecord");
      // Caption, type, origin, name and compare operation are the minimum five fields.
      if (rpcrecord.fieldCount < 5)
      {
        throw new ArgumentException("Invalid buffer format.");
      }
      // The name is checked before anything is stored, so a duplicate leaves the storage
      // unchanged.
      if (this._paramList.ContainsKey(rpcrecord[3].asString))
      {
        throw new ArgumentException("Parameter name already exists.");
      }
      // Taken before the Add below, so the first item gets 0 and each later one the previous
      // count.
      paramItem.order = this.count;
      paramItem.caption = rpcrecord[0].asString;
      paramItem.dataType = (RPCFieldType)rpcrecord[1].asInteger;
      paramItem.origin = (ParamOrigin)rpcrecord[2].asInteger;
      paramItem.name = rpcrecord[3].asString;
      paramItem.compareOperation = (ParamCompareOperation)rpcrecord[4].asInteger;
      // Longer records add blocks: above 5 fields, fields 5 to 11; above 12, fields 12 to 16;
      // above 17, fields 17 to 22. Absent blocks keep the property defaults.
      if (rpcrecord.fieldCount > 5)
      {
        paramItem.defaultValue = rpcrecord[5].asVariant;
        paramItem.lookupClassname = rpcrecord[6].asString;
        paramItem.valueList = rpcrecord[7].asString;
        paramItem.isLookup = rpcrecord[8].asBoolean;
        paramItem.isValueList = rpcrecord[9].asBoolean;
        paramItem.isOptional = rpcrecord[10].asBoolean;
        paramItem.mask = rpcrecord[11].asString;
      }
      if (rpcrecord.fieldCount > 12)
      {
        paramItem.groupingId = rpcrecord[12].asInteger;
        paramItem.groupingCaption = rpcrecord[13].asString;
        paramItem.parentParam = rpcrecord[14].asString;
        paramItem.imageId = rpcrecord[15].asInteger;
        paramItem.paramKey = rpcrecord[16].asInteger;
      }
      if (rpcrecord.fieldCount > 17)
      {
        paramItem.hint = rpcrecord[17].asString;
        paramItem.lookupEditObjectId = rpcrecord[18].asInteger;
        paramItem.isRequired = rpcrecord[19].asBoolean;
        paramItem.isGlobal = rpcrecord[20].asBoolean;
        paramItem.onScreen = rpcrecord[21].asBoolean;
        paramItem.visible = rpcrecord[22].asBoolean;
      }
      this._paramList.Add(paramItem.name, paramItem);
      return paramItem;
    }

    public void clear()
    {
      this._paramList.Clear();
    }

    public int count => _paramList.Count;

    public void saveToBuffer(RPCBuffer pBuffer)
    {
      foreach (ParamItem item in getAllParams())
      {
        item.saveToBuffer(pBuffer);
      }
    }

    private readonly Dictionary<string, ParamItem> _paramList = new Dictionary<string, ParamItem>();

    public class ParamItem
    {
      public ParamItem()
      {
      }


      public string caption { get; internal set; }


      public RPCFieldType dataType { get; internal set; }


      public ParamOrigin origin { get; internal set; }


      public string name { get; internal set; }


      public ParamCompareOperation compareOperation { get; internal set; }


      public object defaultValue { get; internal set; }


      public string lookupClassname { get; internal set; }


      public string valueList { get; internal set; }


      public bool isLookup { get; internal set; }


      public bool isValueList { get; internal set; }


      public bool isOptional { get; internal set; }


      public string mask { get; internal set; }


      public int groupingId { get; internal set; }


      public string groupingCaption { get; internal set; }


      public string parentParam { get; internal set; }


      public int imageId { get; internal set; }


      public int paramKey { get; internal set; }


      public string hint { get; internal set; }


      public int lookupEditObjectId { get; internal set; }


      public bool isRequired { get; internal set; }


      public bool isGlobal { get; internal set; }


      public bool onScreen { get; internal set; }


      /// <summary>
      /// Starts true, so a record of 17 or fewer fields leaves the parameter visible.
      /// </summary>
      public bool visible { get; internal set; } = true;


      /// <summary>
      /// Holds what saveToBuffer sends as the parameter's value.
      /// </summary>
      public object informedValue { get; set; }


      public int order { get; set; }


      /// <summary>
      /// Writes name, value, data type, origin, caption and a has-value flag in that order; only
      /// the name write passes true as its first argument.
      /// </summary>
      public void saveToBuffer(RPCBuffer pBuffer)
      {
        pBuffer.writeStringField(true, this.name);
        // In-list operations send the value as text, with null written as an empty string;
        // otherwise a field of the parameter's data type is appended and index 1, after the name,
        // takes the value.
        if (this.compareOperation == ParamCompareOperation.dacoInList || this.compareOperation == ParamCompareOperation.dacoNotInList)
        {
          object arg = this.informedValue;
          pBuffer.writeStringField(false, ((arg != null) ? arg.ToString() : null) ?? "");
        }
        else
        {
          pBuffer.appendField(this.dataType);
          pBuffer.fieldAsVariant[1] = this.informedValue;
        }
        // Casting through byte keeps only the low eight bits of the data type.
        pBuffer.writeIntField(false, (int)((byte)this.dataType));
        pBuffer.writeIntField(false, (int)this.origin);
        pBuffer.writeStringField(false, this.caption);
        bool pValue;
        // True only when a value is set, is not a DateTime failing isNotNull, and has non-empty
        // text: 5 gives "5" and true, an empty string gives false.
        if (this.informedValue != null && (!(this.informedValue is DateTime) || ((DateTime)this.informedValue).isNotNull()))
        {
          object informedValue = this.informedValue;
          string text = informedValue?.ToString();
          bool? flag = (text != null) ? new bool?(!string.IsNullOrEmpty(text)) : null;
          pValue = (flag != null && flag.GetValueOrDefault());
        }
        else
        {
          pValue = false;
        }
        pBuffer.writeBoolField(false, pValue);
      }

      public override string ToString()
      {
        return "Name: " + this.name + " - Caption: " + this.caption;
      }
    }
  }
}
