/*
 * Keys name/id records by Name with a current-culture, case-insensitive comparer, so "Rock" and
 * "rock" share one key.
 */
using System;
using System.Collections.Generic;

namespace Solbenex.Repository.Proxy
{
    public class NameIdCollection : KeyedCollectionBase<string,INameIdRecord>, IContainsKey
    {
        public NameIdCollection() : base(StringComparer.CurrentCultureIgnoreCase)
        {
        }

        protected override string GetKeyForItem(INameIdRecord nameIdRecord)
        {
            return nameIdRecord.Name;
        }

        public bool ContainsKey(string key)
        {
            // Returns false until the base class has created its lookup dictionary.
            return !ReferenceEquals(Dictionary, null) && Dictionary.ContainsKey(key);
        }
    }
}
