/*
 * Stores a calendar month as a year/month pair of 16-bit unsigned values, with value equality,
 * ordering and conversions from and to int tuples and DateTime. Ordering compares year and then
 * month, and no range check is made on either field.
 */
using System;

namespace BeldaLor.CustomUIComponents.Inputs
{
    public struct YearMonth : System.IEquatable<YearMonth>, IEquatable<(int year, int month)>, IComparable<YearMonth>
    {
        public ushort year { get; set; }
        public ushort month { get; set; }

        public YearMonth(ushort pYear, ushort pMonth)
        {
            this.year = pYear;
            this.month = pMonth;
        }

        public bool Equals(YearMonth pOther)
        {
            return pOther.month == month && pOther.year == year;
        }

        /// <summary>
        /// The ushort fields are widened to int, so a tuple with a negative or over-65535 component
        /// never matches.
        /// </summary>
        public bool Equals((int year, int month) pOther)
        {
            return pOther.month == month && pOther.year == year;
        }

        public override bool Equals(object pObj)
        {
            if (pObj is YearMonth)
            {
                return Equals((YearMonth)pObj);
            }
            else if (pObj is ValueTuple<int, int> lTuple)
            {
                return Equals(lTuple);
            }

            return false;
        }

        public override int GetHashCode()
        {
            var hashCode = -1279022207;
            // Year and month are combined in a fixed order, so equal values always hash alike, as
            // Equals requires.
            hashCode = (hashCode * -1521134295) + year.GetHashCode();
            return (hashCode * -1521134295) + month.GetHashCode();
        }

        public int CompareTo(YearMonth pOther)
        {
            // Year decides first and month only breaks ties, e.g. 2023-12 against 2024-01 is
            // negative from the year alone.
            int lComparaison = this.year.CompareTo(pOther.year);

            if (lComparaison == 0)
            {
                lComparaison = this.month.CompareTo(pOther.month);
            }

            return lComparaison;
        }

        public static implicit operator YearMonth((int year, int month) pValue)
        {
            // The cast does not validate: in an unchecked context -1 becomes 65535 and 70000
            // becomes 4464.
            return new YearMonth((ushort)pValue.year, (ushort)pValue.month);
        }

        public static implicit operator (int year, int month)(YearMonth pValue)
        {
            return ((int)pValue.year, (int)pValue.month);
        }

        public static implicit operator YearMonth(DateTime pDateTime)
        {
            // DateTime keeps year in 1–9999 and month in 1–12, so the tuple conversion never
            // truncates here.
            return (YearMonth)(pDateTime.Year, pDateTime.Month);
        }

        public static bool operator ==(YearMonth p1, YearMonth p2)
        {
            return p1.Equals(p2);
        }

        public static bool operator !=(YearMonth p1, YearMonth p2)
        {
            return !p1.Equals(p2);
        }

        public static bool operator >(YearMonth p1, YearMonth p2)
        {
            return p1.CompareTo(p2) > 0;
        }

        public static bool operator <(YearMonth p1, YearMonth p2)
        {
            return p1.CompareTo(p2) < 0;
        }

        public static bool operator >=(YearMonth p1, YearMonth p2)
        {
            return p1.CompareTo(p2) >= 0;
        }

        public static bool operator <=(YearMonth p1, YearMonth p2)
        {
            return p1.CompareTo(p2) <= 0;
        }

        public override string ToString()
        {
            // For example, year 2024 month 3 gives "2024-03".
            return $"{year:D4}-{month:D2}";
        }
    }
}
