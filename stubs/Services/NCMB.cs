// Stands in for the NCMB (NIFTY Cloud mobile backend) SDK: a small record store kept in ncmb.json in the data folder.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.Json;
using System.Text.Json.Nodes;
using UnityEngine;

namespace NCMB
{
	public class NCMBException : Exception
	{
		public NCMBException(string message) : base(message) { }
	}

	public class NCMBObject
	{
		readonly string className;
		readonly Dictionary<string, object> fields = new Dictionary<string, object>();

		public NCMBObject(string className) { this.className = className; }

		public string ObjectId { get; set; }

		public object this[string key]
		{
			get { object v; return fields.TryGetValue(key, out v) ? v : null; }
			set { fields[key] = value; }
		}

		public void SaveAsync() { SaveAsync(null); }

		// No ObjectId: creates a record with a new id; with one: updates that record.
		public void SaveAsync(Action<NCMBException> callback)
		{
			NCMBException error = null;
			try
			{
				JsonObject db = NCMBStore.Load();
				JsonArray records = NCMBStore.Records(db, className);
				string now = DateTime.UtcNow.ToString("o");
				string id = ObjectId;
				JsonObject record;
				if (string.IsNullOrEmpty(id))
				{
					// The id and both dates come from this process and its clock here, while the
					// NCMB backend assigns objectId and createDate itself.
					id = Guid.NewGuid().ToString("N").Substring(0, 16);
					record = new JsonObject { ["objectId"] = id, ["createDate"] = now };
					records.Add(record);
				}
				else
				{
					record = NCMBStore.Find(records, id);
					if (record == null) throw new NCMBException("E404001 no " + className + " record " + id);
				}
				foreach (var field in fields) record[field.Key] = JsonSerializer.SerializeToNode(field.Value);
				record["updateDate"] = now;
				NCMBStore.Save(db);
				ObjectId = id;
			}
			catch (NCMBException e) { error = e; }
			NCMBStore.Reply(() => { if (callback != null) callback(error); });
		}
	}

	public class NCMBQuery<T> where T : NCMBObject
	{
		readonly string className;
		readonly List<KeyValuePair<string, object>> greaterThan = new List<KeyValuePair<string, object>>();

		public NCMBQuery(string className) { this.className = className; }

		public NCMBQuery<T> WhereGreaterThan(string key, object value)
		{
			greaterThan.Add(new KeyValuePair<string, object>(key, value));
			return this;
		}

		public void CountAsync(Action<int, NCMBException> callback)
		{
			int count = 0;
			NCMBException error = null;
			try
			{
				foreach (JsonNode record in NCMBStore.Records(NCMBStore.Load(), className))
				{
					bool match = true;
					foreach (var cond in greaterThan) match &= Greater(record[cond.Key], cond.Value);
					if (match) count++;
				}
			}
			catch (NCMBException e) { error = e; count = 0; }
			NCMBStore.Reply(() => callback(count, error));
		}

		static bool Greater(JsonNode stored, object value)
		{
			var v = stored as JsonValue;
			if (v == null || value == null) return false;
			if (value is string)
			{
				string s;
				return v.TryGetValue(out s) && string.CompareOrdinal(s, (string)value) > 0;
			}
			decimal d;
			return v.TryGetValue(out d) && d > Convert.ToDecimal(value);
		}
	}

	// The store: {"ClassName":[{"objectId":..,"field":..},..],..}; answers arrive at the next frame.
	static class NCMBStore
	{
		static string FilePath { get { return Path.Combine(Application.persistentDataPath, "ncmb.json"); } }

		public static JsonObject Load()
		{
			// Failure here rests only on Application.internetReachability, while the NCMB SDK
			// fails when its HTTP request to the backend fails.
			if (Application.internetReachability == NetworkReachability.NotReachable)
				throw new NCMBException("E100001 network unreachable");
			try
			{
				if (!File.Exists(FilePath)) return new JsonObject();
				return (JsonObject)JsonNode.Parse(File.ReadAllText(FilePath));
			}
			catch (Exception e) when (e is IOException || e is JsonException || e is InvalidCastException)
			{
				throw new NCMBException("E500001 store unreadable: " + e.Message);
			}
		}

		public static void Save(JsonObject db)
		{
			try
			{
				string dir = Path.GetDirectoryName(FilePath);
				if (dir != "") Directory.CreateDirectory(dir);
				File.WriteAllText(FilePath, db.ToJsonString(new JsonSerializerOptions { WriteIndented = true }));
			}
			catch (IOException e) { throw new NCMBException("E500002 store not written: " + e.Message); }
		}

		public static JsonArray Records(JsonObject db, string className)
		{
			var records = db[className] as JsonArray;
			if (records == null) db[className] = records = new JsonArray();
			return records;
		}

		public static JsonObject Find(JsonArray records, string id)
		{
			foreach (JsonNode r in records)
				if (r is JsonObject o && (string)o["objectId"] == id) return o;
			return null;
		}

		public static void Reply(Action answer) { StubServices.Later.After(0f, answer); }
	}
}
