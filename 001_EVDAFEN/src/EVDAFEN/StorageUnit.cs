/*
 * Key-value stores that hold string values in memory; of the four shared units, only temporary is
 * memory-only. A persistent unit mirrors each value into PlayerPrefs under a key built from the
 * unit's name and the id. It also keeps an index of all ids joined by '%', which Load reads back
 * on construction. Typed getters parse the stored text and fall back to 0, false or an empty
 * string when the id is missing or unparseable. Vectors and quaternions are split into one float
 * entry per component.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace EVDAFEN {
	public class Storage {
		public static StorageUnit settings = new StorageUnit("settings", true);
		public static StorageUnit statistics = new StorageUnit("statistics", true);
		public static StorageUnit persistent = new StorageUnit("persistent", true);
		public static StorageUnit temporary = new StorageUnit("temporary", false);
	}

	public class StorageUnit {
		string _key;
		bool _persistent;
		Dictionary<string, string> _variables;

		public StorageUnit(string pKey, bool pPersistent) {
			_key = pKey;
			_persistent = pPersistent;
			_variables = new Dictionary<string, string>();
			Load();
		}

		public string StorageKey { get { return _key; } }

		/// <summary>
		/// With overwrite false an existing value is kept, yet a persistent unit still rewrites it
		/// and the index.
		/// </summary>
		public void Set(string pID, object value, bool overwrite = true) {
			if (!Has(pID) || overwrite) {
				_variables[pID] = value.ToString();
			}
			if (_persistent)
				SaveValue(pID);
		}

		public void SetTyped(string pID, Vector3 value, bool overwrite = true) {
			Set(pID + "_x", value.x, overwrite);
			Set(pID + "_y", value.y, overwrite);
			Set(pID + "_z", value.z, overwrite);
		}

		public void SetTyped(string pID, Quaternion value, bool overwrite = true) {
			Set(pID + "_x", value.x, overwrite);
			Set(pID + "_y", value.y, overwrite);
			Set(pID + "_z", value.z, overwrite);
			Set(pID + "_w", value.w, overwrite);
		}

		public Quaternion GetQuaternion(string pID) {
			return new Quaternion(GetFloat(pID + "_x"), GetFloat(pID + "_y"), GetFloat(pID + "_z"), GetFloat(pID + "_w"));
		}

		public Vector3 GetVector3(string pID) {
			return new Vector3(GetFloat(pID + "_x"), GetFloat(pID + "_y"), GetFloat(pID + "_z"));
		}

		public string GetString(string pID) {
			if (Has(pID)) {
				return _variables[pID];
			}
			return string.Empty;
		}

		public int GetInt(string pID) {
			if (!Has(pID)) return 0;
			int i = 0;
			int.TryParse(_variables[pID], out i);
			return i;
		}

		public long GetLong(string pID) {
			if (!Has(pID)) return 0;
			long i = 0;
			long.TryParse(_variables[pID], out i);
			return i;
		}

		public float GetFloat(string pID) {
			if (!Has(pID)) return 0;
			float i = 0;
			float.TryParse(_variables[pID], out i);
			return i;
		}

		public bool GetBool(string pID) {
			if (!Has(pID)) return false;
			bool i = false;
			bool.TryParse(_variables[pID], out i);
			return i;
		}

		public void Delete() {
			if (_persistent) {
				foreach (KeyValuePair<string, string> kp in _variables) {
					// Only value keys are removed. The index key keeps the old ids, and Load skips
					// them because their value keys no longer exist.
					PlayerPrefs.DeleteKey(GetSaveKey(kp.Key));
				}
			}
			_variables = new Dictionary<string, string>();
		}

		public void Delete(string pID) {
			if (!Has(pID)) return;
			if (_persistent)
				PlayerPrefs.DeleteKey(GetSaveKey(pID));
			_variables.Remove(pID);
		}

		void SaveValue(string pID) {
			if (!_persistent) return;
			// The whole index is rebuilt from the dictionary on every save, so each Set takes time
			// in proportion to the number of ids.
			PlayerPrefs.SetString(GetSaveKey(pID), _variables[pID]);
			string keys = string.Empty;
			foreach (KeyValuePair<string, string> kp in _variables) {
				keys += kp.Key + "%";
			}
			PlayerPrefs.SetString("_evrira_allkeys_" + _key, keys);
		}

		void Load() {
			if (!_persistent) return;
			string loadKey = "_evrira_allkeys_" + _key;
			if (!PlayerPrefs.HasKey(loadKey)) return;

			string[] keys = PlayerPrefs.GetString(loadKey).Split('%');
			foreach (string s in keys){
				string saveKey = GetSaveKey(s);
				if (PlayerPrefs.HasKey(saveKey)) {
					_variables.Add(s, PlayerPrefs.GetString(saveKey));
				}
			}
		}

		public bool Has(string pID) {
			return _variables.ContainsKey(pID);
		}

		string GetSaveKey(string pID) {
			return "_evrira_" + _key + "_" + pID;
		}

		/// <summary>
		/// Returns the live dictionary, so a caller that changes it changes this unit's contents
		/// without touching PlayerPrefs.
		/// </summary>
		public Dictionary<string, string> GetAll() {
			return _variables;
		}
	}
}
