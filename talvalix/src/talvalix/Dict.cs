/*
 * A string-keyed dictionary that reads stored values back as strings, booleans, numbers, nested
 * dictionaries or arrays, falling back to a default for missing keys, and converts itself to and
 * from JSON through one shared JavaScriptSerializer.
 */
using System.Collections.Generic;
using System.Web.Script.Serialization;
using System;

namespace talvalix {
	public class Dict : Dictionary<string, object> {
		public static JavaScriptSerializer Serializer = new JavaScriptSerializer();

		public static Dict FromDict (object t) {
			Dict d = new Dict();
			// The cast throws when t is not a Dictionary<string, object>; GetDict depends on that
			// exception to return null.
			foreach(KeyValuePair<string, object> e in (Dictionary<string, object>) t) {
				d.Set(e.Key, e.Value);
			}
			return d;
		}
		
		public object get (string key) { return base[key]; }
		
		public object Set (string key, object obj) {
			return base[key] = obj;
		}
		
		/// <summary>
		/// Hides the base indexer. A missing key gives "", and so does a null value, because the
		/// NullReferenceException from ToString is caught.
		/// </summary>
		public new string this[string key] {
			get {
				try {
					if(ContainsKey(key)) return get(key).ToString();
					return "";
				} catch (Exception) {
					return "";
				}
			}
			set { Set(key, value); }
		}
		public string Get (string key, string otherwise) {
			if(ContainsKey(key)) return get(key).ToString();
			return otherwise;
		}
		
		public bool GetBool (string key, bool otherwise = false) {
			if(ContainsKey(key)) {
				// Case-insensitive, so "True" gives true, while any other text such as "yes" or
				// "1" gives false.
				return get(key).ToString().ToLower() == "true";
			}
			return otherwise;
		}
		
		public double GetDouble (string key, double otherwise = double.NaN) {
			if(ContainsKey(key)) {
				// Parsing uses the current culture, and non-numeric text throws FormatException
				// instead of returning otherwise.
				return double.Parse(get(key).ToString());
			}
			return otherwise;
		}
		
		public int GetInt (string key, int otherwise = 0) {
			if(ContainsKey(key)) {
				return int.Parse(get(key).ToString());
			}
			return otherwise;
		}
		
		public Dict GetDict (string key) {
			try {
				// A missing key (KeyNotFoundException) and a non-dictionary value both end up
				// returning null.
				return FromDict(get(key));	
			} catch {
				return null;
			}
		}
		
		public Array GetArray (string key) {
			try {
				return (Array) get(key);
			} catch {
				return null;
			}
		}
		
		public object GetObject (string key) {
			if(ContainsKey(key)) return get(key);
			return null;
		}

		public static Dict FromJson (string json) {
			return Serializer.Deserialize<Dict>(json);
		}
		public string ToJson () {
			return Serializer.Serialize(this);
		}
	}
	
}
