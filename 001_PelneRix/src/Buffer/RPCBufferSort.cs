/*
 * Keeps a named ordering of a buffer's records, sorted by a list of field indexes, and moves the
 * owner buffer's cursor through records in that order. sort() rebuilds the list from the owner's
 * records, and the record-level add, insert and delete calls keep it in order after that. Lookups
 * use one binary search, internalFindKey, which takes a comparer object for each kind of key.
 * currentItemIndex is the cursor; -1 means before the first entry and count means after the last.
 * Each move passes the matching record index to bufferOwner.seek.
 */
using System;
using System.Linq;

namespace PelneRix.Buffer
{
	public class RPCBufferSort : IDisposable
	{
		/// <summary>
		/// Holds references to the owner's records, not copies, so the same record can sit in
		/// several sorts at once.
		/// </summary>
		internal readonly BufferDataList _dataList;
		public int[] keys { get; }
		public bool ignoreDuplicates { get; }
		public bool caseSensitive { get; }
		public bool ascending { get; }
		public RPCBuffer bufferOwner { get; private set; }
		internal int currentItemIndex { get; set; }

        public int count {
			get { return _dataList.Count; }
		}
		public string sortName { get; }

		public RPCBufferSort(RPCBuffer pOwner, string pName, int[] pKeys, bool pAscending, bool pCaseSensitive, bool pIgnoreDuplicates)
		{
			// The blank-name check comes after every field is set, and the stored name is the
			// trimmed one, so the sort list's name lookups also trim.
			if (pOwner == null) throw new ArgumentNullException("Invalid buffer reference.");
			bufferOwner = pOwner;
			_dataList = new BufferDataList();
			keys = pKeys;
			ascending = pAscending;
			caseSensitive = pCaseSensitive;
			ignoreDuplicates = pIgnoreDuplicates;
			currentItemIndex = -1;
			if (string.IsNullOrWhiteSpace(pName))
			{
				bufferOwner.raiseError("Invalid name for sort.");
			}
			sortName = pName.Trim();
		}

		void clearDataList()
		{
			_dataList.Clear();
		}

		public void addRecord(RPCRecord pRecord)
		{
			_dataList.Add(pRecord);
		}

		internal void appendEmptyRecord(RPCRecord pRecord)
		{
			// A new blank record goes at index 0 when ascending and at the end otherwise, and
			// becomes the current entry.
			currentItemIndex = ascending ? 0 : _dataList.Count;
			_dataList.Insert(currentItemIndex, pRecord);
		}

		public void deleteRecord(RPCRecord pRecord)
		{
			if (findRecord(pRecord, true, out int lIndex))
			{
				_dataList.RemoveAt(lIndex);
				// Pulls the cursor back inside the list after a removal; if the list is now empty
				// it becomes -1.
				if (currentItemIndex >= _dataList.Count)
				{
					currentItemIndex = _dataList.Count - 1;
				}
			}
		}

		public bool fieldIndexIsKey(int pIndex)
		{
			foreach (int lKey in keys)
			{
				if (pIndex == lKey)
				{
					return true;
				}
			}
			return false;
		}

		public int insertIndexed(RPCRecord pRecord)
		{
			// On a miss, lIndex is the insertion point from the binary search; on a match, it is
			// one end of the run of equal keys.
			findRecord(pRecord, false, out int lIndex);
			_dataList.Insert(lIndex, pRecord);
			return lIndex;
		}

		internal int compareKeys(RPCRecord pRec1, RPCRecord pRec2)
		{
			int res = 0;
			foreach (int lKey in keys)
			{
				// A record that lacks a key field sorts first. For example, with keys {2}, a
				// record with 2 fields against one with 3 gives -1. When both records lack the
				// field, that key counts as equal.
				if (lKey >= pRec1.fieldCount)
				{
					if (lKey >= pRec2.fieldCount) continue;
					res = -1;
					break;
				}
				if (lKey >= pRec2.fieldCount)
				{
					res = 1;
					break;
				}
				RPCField lField1 = pRec1[lKey];
				RPCField lField2 = pRec2[lKey];
				// Fields of different types are ordered by their type byte before their values are
				// compared.
				if (lField1.fieldType != lField2.fieldType)
				{
					res = ((int)(byte)lField1.fieldType).CompareTo((int)(byte)lField2.fieldType);
				}
				if (res != 0)
				{
					break;
				}
				if (lField1.fieldType.isStrType())
				{
					res = string.Compare(lField1.asString, lField2.asString, caseSensitive ? StringComparison.Ordinal : StringComparison.InvariantCultureIgnoreCase);
				}
				else
				{
					res = lField1.CompareTo(lField2);
				}
				if (res != 0)
				{
					break;
				}
			}
			// Sorting and searching both use this comparer, so a descending sort is just the
			// ascending order reversed.
			if (!ascending)
			{
				res = -res;
			}
			return res;
		}
		internal int compareKeys(RPCRecord pRec, object[] pKeys)
		{
			int i = 0;
			int res = 0;
			foreach (int lKey in keys)
			{
				// pKeys is read in step with keys, so it needs at least as many entries as the
				// keys it reaches.
				if (lKey >= pRec.fieldCount)
				{
					res = -1;
					break;
				}
				RPCField lField = pRec[lKey];
				if (lField.fieldType.isStrType())
				{
					res = string.Compare(lField.asString, pKeys[i].ToString(), caseSensitive ? StringComparison.Ordinal : StringComparison.InvariantCultureIgnoreCase);
				}
				else
				{
					res = lField.CompareTo(pKeys[i]);
				}
				if (res != 0)
				{
					break;
				}
				i++;
			}
			if (!ascending)
			{
				res = -res;
			}
			return res;
		}

		internal int compareKeys(RPCRecord pRec, string[] pKeys)
		{
			int i = 0;
			int res = 0;
			foreach (int lKey in keys)
			{
				if (lKey >= pRec.fieldCount)
				{
					res = -1;
					break;
				}
				res = string.Compare(pRec[lKey].asString, pKeys[i], caseSensitive ? StringComparison.Ordinal : StringComparison.InvariantCultureIgnoreCase);
				if (res != 0)
				{
					break;
				}
				i++;
			}
			if (!ascending)
			{
				res = -res;
			}
			return res;
		}
		internal int compareKeys(RPCRecord pRec, int[] pKeys)
		{
			int i = 0;
			int res = 0;
			foreach (int lKey in keys)
			{
				if (lKey >= pRec.fieldCount)
				{
					res = -1;
					break;
				}
				res = pRec[lKey].asInteger.CompareTo(pKeys[i]);
				if (res != 0)
				{
					break;
				}
				i++;
			}
			if (!ascending)
			{
				res = -res;
			}
			return res;
		}

		bool internalFindKey(RPCBufferSortComparer pComparer, out int pIndex)
		{
			bool result = false;
			int L = 0;
			int H = count - 1;
			while (L <= H)
			{
				// Standard binary search over _dataList. A negative compare moves right and a
				// positive one moves left.
				int I = (L + H) >> 1;
				int C = pComparer.compare(I);
				if (C < 0)
				{
					L = I + 1;
				}
				else if (C > 0)
				{
					H = I - 1;
				}
				else // found
				{
					// After a hit, it walks to the end of the run of equal keys: left when
					// ascending, right when descending. If it stepped one past the run, it steps
					// back. For example, equal keys at 2 to 4 with a hit at 3 end at 2.
					if (ascending)
					{
						if (I > 0)
						{
							do
							{
								I--;
							} while (I > 0 && pComparer.compare(I) == 0);
							if (pComparer.compare(I) != 0 && I < count - 1)
							{
								I++;
							}
						}
					}
					else
					{
						if (I < count - 1)
						{
							do
							{
								I++;
							} while (I < count - 1 && pComparer.compare(I) == 0);
							if (pComparer.compare(I) != 0 && I > 0)
							{
								I--;
							}
						}
					}
					result = true;
					L = I;
					break;
				}
			}
			// On a miss, L is where the key would be inserted.
			pIndex = L;
			return result;
		}

		public bool findKey(string[] pStrValues, out int pIndex)
		{
			return internalFindKey(new RPCBufferSortCompStr(this, pStrValues), out pIndex);
		}

		public bool findKey(int[] pIntValues, out int pIndex)
		{
			return internalFindKey(new RPCBufferSortCompInt(this, pIntValues), out pIndex);
		}

		public bool findKey(object[] pVarValues, out int pIndex)
		{
			return internalFindKey(new RPCBufferSortCompVariant(this, pVarValues), out pIndex);
		}

		public bool findRecord(RPCRecord pRecord, bool pExact, out int pIndex)
		{
			bool result = internalFindKey(new RPCBufferSortCompRecord(this, pRecord), out pIndex);
			// Equal keys can be shared by other records, so the search scans from the key match
			// for this exact reference. If the scan fails, it falls back to a full IndexOf.
			if (pExact)
			{
				int cnt = count;
				int i = 0;
				if (ascending)
				{
					i = Math.Max(pIndex - 1, 0);
					while (i >= 0 && i < cnt && !ReferenceEquals(getRecord(i), pRecord))
					{
						i++;
					}
				}
				else
				{
					i = Math.Min(pIndex + 1, cnt - 1);
					while (i >= 0 && i < cnt && !ReferenceEquals(getRecord(i), pRecord))
					{
						i--;
					}
				}
				if (i >= 0 && i < cnt)
				{
					result = ReferenceEquals(getRecord(i), pRecord);
				}
				if (!result)
				{
					i = _dataList.IndexOf(pRecord);
					if (i >= 0)
					{
						result = true;
					}
				}
				if (result)
				{
					pIndex = i;
				}
			}
			return result;
		}

		public void sort()
		{
			clearDataList();
			if (bufferOwner.hasData)
			{
				foreach (RPCRecord lRec in bufferOwner)
				{
					_dataList.Add(lRec);
				}
				// Rebuilt from scratch on every call; the previous order and cursor index are not
				// kept.
				_dataList.Sort(compareKeys);
			}
		}

		internal void assign(RPCBufferSort pSource)
		{
			clearDataList();
			foreach (RPCRecord lRecord in pSource._dataList)
			{
				addRecord(lRecord);
			}
		}

		public int getRecordPointer(int pIndex)
		{
			// An out-of-range index is clamped: below 0 gives the first record, past the end gives
			// the last, and an empty list gives -1.
			if (pIndex < 0 || pIndex >= count)
			{
				if (count == 0)
				{
					return -1;
				}
				else if (pIndex >= 0)
				{
					return _dataList[count - 1].recordIndex;
				}
				return _dataList[0].recordIndex;
			}
			return _dataList[pIndex].recordIndex;
		}

		public int currentRecordPointer {
			get { return getRecordPointer(currentItemIndex); }
		}

		public RPCRecord getRecord(int pIndex)
		{
			return _dataList[pIndex];
		}

		public void first()
		{
			currentItemIndex = -1;
			bufferOwner.seek(currentRecordPointer);
		}
		public void prior()
		{
			if (currentItemIndex >= count)
			{
				// When the cursor is at count, which already shows the last entry, prior steps two
				// so that it lands on count-2 rather than on count-1 again.
				currentItemIndex -= 2;
			}
			else
			{
				currentItemIndex -= 1;
			}
			if (currentItemIndex < 0)
			{
				currentItemIndex = -1;
			}
			bufferOwner.seek(currentRecordPointer);
		}
		public void next()
		{
			if (currentItemIndex < 0)
			{
				// When the cursor is at -1, which already shows entry 0, next steps two so that it
				// lands on 1.
				currentItemIndex += 2;
			}
			else
			{
				currentItemIndex += 1;
			}
			if (currentItemIndex > count)
			{
				currentItemIndex = count;
			}
			bufferOwner.seek(currentRecordPointer);
		}
		public void last()
		{
			currentItemIndex = count;
			bufferOwner.seek(currentRecordPointer);
		}

		public void Dispose()
		{
			clearDataList();
			bufferOwner = null;
		}
	}
}
