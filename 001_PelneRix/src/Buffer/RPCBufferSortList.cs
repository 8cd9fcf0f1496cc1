/*
 * Holds all the named sorts of one buffer, reachable by name without regard to case or by position
 * in creation order. It fans each record change out to every sort. Callers that edit a field of a
 * record call beginUpdateIndex first, change the field, and then call endUpdateIndex with the same
 * list.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

namespace PelneRix.Buffer
{
	internal class RPCBufferSortList : IEnumerable<RPCBufferSort>
	{
		readonly Dictionary<string, RPCBufferSort> _sortListName;
		readonly List<RPCBufferSort> _sortListIndex;
		private readonly RPCBuffer _bufferOwner;

		public RPCBufferSortList(RPCBuffer pOwner)
		{
			_bufferOwner = pOwner;
			// Names are matched with invariant culture and without case, so "ByName" and "byname"
			// are the same sort.
			_sortListName = new Dictionary<string, RPCBufferSort>(StringComparer.Create(CultureInfo.InvariantCulture, true));
			_sortListIndex = new List<RPCBufferSort>();
		}

		IEnumerator<RPCBufferSort> IEnumerable<RPCBufferSort>.GetEnumerator()
		{
			return _sortListIndex.GetEnumerator();
		}

		System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
		{
			return _sortListIndex.GetEnumerator();
		}

		public RPCBufferSort this[int pIndex]
		{
			get
			{
				if (pIndex < 0 || pIndex >= _sortListIndex.Count) return null;
				return _sortListIndex[pIndex];
			}
		}

		public RPCBufferSort this[string pName]
		{
			get
			{
				if (string.IsNullOrWhiteSpace(pName) || !_sortListName.TryGetValue(pName.Trim(), out RPCBufferSort result)) return null;
				return result;
			}
		}

		public RPCBufferSort addSort(string pSortName, int[] pKeys, bool pAscending, bool pCaseSensitive, bool pIgnoreDuplicates)
		{
			// An existing sort with that name is reused as is, with its old keys and flags, and it
			// is still re-sorted.
			RPCBufferSort result = this[pSortName];
			if (result == null)
			{
				result = new RPCBufferSort(_bufferOwner, pSortName, pKeys, pAscending, pCaseSensitive, pIgnoreDuplicates);
				_sortListName.Add(result.sortName, result);
				_sortListIndex.Add(result);
			}
			result.sort();
			return result;
		}

		public bool deleteSort(int pIndex)
		{
			if (pIndex >= 0 && pIndex < _sortListIndex.Count)
			{
				RPCBufferSort lSort = _sortListIndex[pIndex];
				// Each removal disposes the sort and drops it from both collections, so the name
				// map and the list stay in step.
				lSort.Dispose();
				_sortListName.Remove(lSort.sortName);
				_sortListIndex.RemoveAt(pIndex);
				return true;
			}
			return false;
		}

		public bool deleteSort(string pName)
		{
			RPCBufferSort lSort = this[pName];
			if (lSort == null) return false;
			lSort.Dispose();
			_sortListIndex.Remove(lSort);
			_sortListName.Remove(lSort.sortName);
			return true;
		}

		public int indexOfSort(RPCBufferSort pSort)
		{
			for (int i = 0; i < _sortListIndex.Count; i++)
			{
				if (ReferenceEquals(pSort, _sortListIndex[i])) return i;
			}
			return -1;
		}

		public void appendEmptyRecord(RPCRecord pRecord)
		{
			foreach(RPCBufferSort lSort in _sortListIndex)
			{
				lSort.appendEmptyRecord(pRecord);
			}
		}

		public void insertIndexed(RPCRecord pRecord)
		{
			foreach (RPCBufferSort lSort in _sortListIndex)
			{
				lSort.insertIndexed(pRecord);
			}
		}

		public void deleteRecord(RPCRecord pRecord)
		{
			foreach (RPCBufferSort lSort in _sortListIndex)
			{
				lSort.deleteRecord(pRecord);
			}
		}

		public void clear()
		{
			while (_sortListIndex.Count > 0)
			{
				deleteSort(0);
			}
		}

		public void assign(RPCBufferSortList pSource)
		{
			clear();
			foreach (RPCBufferSort lSort in pSource)
			{
				// The new sorts belong to this list's buffer but hold the same record references
				// as the source sorts, in the source order.
				RPCBufferSort lNew = new RPCBufferSort(_bufferOwner, lSort.sortName, lSort.keys, lSort.ascending, lSort.caseSensitive, lSort.ignoreDuplicates);
				lNew.assign(lSort);
				_sortListIndex.Add(lNew);
				_sortListName.Add(lNew.sortName, lNew);
			}
		}

		public void beginUpdateIndex(int pIndex, RPCRecord pRecord, ref List<RPCBufferSort> pList)
		{
			foreach (RPCBufferSort lSort in _sortListIndex)
			{
				if (lSort.fieldIndexIsKey(pIndex))
				{
					if (pList == null)
					{
						pList = new List<RPCBufferSort>();
					}
					// The record is taken out of every sort that keys on the field before the
					// field changes, while it can still be found in its old position.
					lSort.deleteRecord(pRecord);
					pList.Add(lSort);
				}
			}
		}

		public void endUpdateIndex(RPCRecord pRecord, List<RPCBufferSort> pList)
		{
			if (pList == null) return;
			foreach (RPCBufferSort lSort in pList)
			{
				// The record is re-inserted at its new sorted position, and that position becomes
				// the sort's current entry.
				lSort.currentItemIndex = lSort.insertIndexed(pRecord);
			}
		}

	}
}
