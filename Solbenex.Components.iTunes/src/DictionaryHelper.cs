/*
 * Typed reads over a string-keyed dictionary of objects, through an instance bound to one
 * dictionary or through static overloads. The instance methods forward to those static overloads.
 * Each read casts the stored object to the requested type.
 */
using System;
using System.Collections.Generic;

namespace Solbenex.Components.iTunes
{
	internal class DictionaryHelper
	{
		public DictionaryHelper(IDictionary<string, object> dictionary)
		{
			// A null dictionary is rejected here, so the instance methods never reach a null one.
			if (dictionary == null)
			{
				throw new ArgumentException("dictionary");
			}
			
			mDictionary = dictionary;
		}

		public bool ContainsKey(string key)
		{
			return mDictionary.ContainsKey(key);
		}

		public T Require<T>(string key)
		{
			return Require<T>(mDictionary, key);
		}

		public T Get<T>(string key, T defaultValue)
		{
			return Get<T>(mDictionary, key, defaultValue);
		}
	
		public bool TryGet<T>(string key, out T value) where T: new()
		{
			return TryGet<T>(mDictionary, key, out value);
		}

		public static T Require<T>(IDictionary<string, object> dictionary, string key)
		{
			// A missing key fails in the indexer, and a value of another type fails the cast.
			return (T) dictionary[key];
		}
		
		public static T Get<T>(IDictionary<string, object> dictionary, string key, T defaultValue)
		{
			T value = defaultValue;
			if (dictionary.ContainsKey(key))
			{
				value = (T) dictionary[key];
			}
			return value;
		}

		public static bool TryGet<T>(IDictionary<string, object> dictionary, string key, out T value) where T: new()
		{
			object obj;
			bool ret = dictionary.TryGetValue(key, out obj);
			if (!ret)
			{
				// On a missing key, value becomes a new T (for an int, 0) and false is returned.
				value = new T();
			}
			else
			{
				value = (T) obj;
			}
			return ret;
		}

		private readonly IDictionary<string, object> mDictionary;
	}
}
