using System;
using System.Collections.Generic;
using System.Linq;
using Solbenex.Components.Common;
using System.Xml.Serialization;

namespace Solbenex.Components.Device
{   
    /// list of value ranges, e.g. for a version requirement
    public struct ListOfRanges<T> where T : IComparable
    {
        List<Range<T>> Ranges;


        /// returns true if the value falls within a range in the list of ranges
        public bool Contains(T value)
        {
            // An unparsed default struct holds no ranges and contains nothing.
            bool rc = false;
            if (Ranges != null)
            {
                foreach (Range<T> r in Ranges)
                {
                    if (r.Contains(value))
                    {
                        rc = true;
                        break;
                    }
                }
            }
            return rc;
        }

        /// number of distinct ranges in the list
        public int Count {get {int rc=0; if (Ranges!=null) {rc=Ranges.Count;} return rc;} }

        /// parses a list of ranges from a given string separated by commas, bounds separated by colons
        static public ListOfRanges<T> Parse(string str, ParseDelegate parser)
        {
            // The struct's default value has a null list; Parse always replaces it with a fresh
            // one, so a parsed result never has a null list.
            ListOfRanges<T> rc = new ListOfRanges<T>();
            rc.Ranges = new List<Range<T>>();

            string[] r = str.Split(new char[] { ',' });
            string[] a;
            T min, max, test;
            foreach (string rr in r)
            {
                a = rr.Split(new char[] { ':' });
                // "5" gives the range 5..5; "1:3" gives 1..3, and any text after a second colon is
                // dropped.
                if (a.Length == 1) //single value range
                {
                    test = parser(a[0]);
                    rc.Ranges.Add(new Range<T>(test, test));
                }
                else if (a.Length > 1) //the rest are 2 value ranges:
                {
                    min = parser(a[0]);
                    max = parser(a[1]);
                    rc.Ranges.Add(new Range<T>(min, max));
                }
            }
            return rc;
        }


        public T[] ToArray()
        {
            List <T> rc = new List<T>();
            // Only each range's lower bound is kept, so "1:3,7" gives [1, 7].
            foreach (Range <T>r in Ranges)
            {
                rc.Add(r.Min);
            }
            return rc.ToArray();
        }

        public Range<T> ToRange()
        {
            // Throws when the list is empty, so check Count or IsRange first.
            return Ranges[0];
        }

        public bool IsRange()
        {
            return Ranges.Count == 1;
        }

        public bool IsArray()
        {
            return Ranges.Count >1;
        }

        public delegate T ParseDelegate(string str);
    }
}
