/*
 * Keeps one shared object of each IPrefs subclass stored in a single binary file under the
 * persistent data path. Awake finds these types by reflection, loads their stored JSON text into
 * listData and rebuilds each object from it. After that, listData holds the last serialized text,
 * and a background thread writes all of it to disk each time signal is pulsed. A coroutine pulses
 * that thread when an object is marked Dirty, and pause and quit also save. A failed hash check
 * during loading is only recorded at that point; Update later handles it on the main thread by
 * clearing every value.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Reflection;
using System.Security.Cryptography;
using System.Threading;
using UnityEngine;

public class DalrilinPrefs : DalrilinSingleton<DalrilinPrefs>
{
	/// <summary>
	/// Lock shared by the save thread and every caller that wakes it; Save runs only while it is
	/// held.
	/// </summary>
	readonly object signal = new object();
	
	public float timeAutoSave;

	/// <summary>
	/// The three lists are parallel: index i in each refers to the same prefs type, its type name
	/// and its last JSON text.
	/// </summary>
	List<string> listNames = new List<string>();
	List<IPrefs> listPrefs = new List<IPrefs>();
	List<string> listData = new List<string>();
	Thread thread;
	string path;
	bool needsSave;
	
	public static Callback<string> OnCorruptionDetected = (string a) => {};
	
	public static DataProxy Data = new DataProxy();
	/// <summary>
	/// Set by Load when reading fails; a non-null value means Update still has to handle it.
	/// </summary>
	string corruption;

	public static ReadOnlyCollection<IPrefs> All
	{
		get { return new ReadOnlyCollection<IPrefs>(Instance.listPrefs); }
	}
	
	public static void SaveAll()
	{
		for(int i = 0; i < Instance.listPrefs.Count; i++)
		{
			Instance.Serialize(i);
		}
		
		lock(Instance.signal)
			Monitor.Pulse(Instance.signal);
	}
	
	/// <summary>
	/// Rebuilds every object from an empty JSON object "{}", then wakes the save thread so the file
	/// also holds the cleared values.
	/// </summary>
	public static void ClearAll()
	{
		for(int i = 0; i < Instance.listData.Count; i++)
			Instance.listData[i] = "{}";
		
		for(int i = 0; i < Instance.listPrefs.Count; i++)
		{
			Instance.Deserialize(i);
		}
		
		lock(Instance.signal)
			Monitor.Pulse(Instance.signal);
	}
	
	void Awake()
	{
		Assembly assembly = typeof(IPrefs).Assembly;
		Type[] types = assembly.GetTypes();
		foreach (Type type in types)
		{
			// Each registered type must declare a static non-public field named instance that
			// holds its shared object.
			if (!type.IsSubclassOf(typeof(IPrefs))) continue;

			FieldInfo instanceField = type.GetField("instance", BindingFlags.Static | BindingFlags.NonPublic);
			IPrefs prefs = (IPrefs)instanceField.GetValue(null);
			// The type name is the record key in the file, so renaming a prefs class loses its
			// stored data.
			string name = prefs.GetType().Name;
			this.listPrefs.Add(prefs);
			this.listNames.Add(name);
			this.listData.Add("{}");
		}

		path = Application.persistentDataPath + "/prefs.bin";
		Load();

		for(int i = 0; i < listPrefs.Count; i++)
			Deserialize(i);

		// Started after loading, so the thread cannot write before listData holds the file's
		// contents.
		thread = new Thread(ThreadAutoSave);
		thread.Start();
	}

	void Start()
	{
		Coroutine.Create(this, CoroutineAutoSave());
	}

	void Update()
	{
		if(corruption != null)
		{
			Debug.LogError("[DalrilinPrefs]: Corruption detected: " + corruption);
			ClearAll();
			OnCorruptionDetected(corruption);
			corruption = null;
		}
	}
	
	/// <summary>
	/// Saves here too: a pulse while the save thread is still inside a save is lost.
	/// </summary>
	void OnApplicationQuit()
	{
		// Lets the save thread's loop end once it next wakes.
		thread = null;
		SaveAll();
		lock(signal)
			Save();
	}

	void OnApplicationPause(bool pause)
	{
		if(pause)
			SaveAll();
	}

	void Serialize(int ix)
	{
		// Dirty is cleared before the fields are read, so a change made afterwards marks the
		// object again for the next autosave.
		this.listPrefs[ix].Dirty = false;
		JSONSerializer serializer = new JSONSerializer();
		JSON json = serializer.Serialize(listPrefs[ix], listPrefs[ix].GetType());
		listData[ix] = JSON.Stringify(json);
	}

	void Deserialize(int ix)
	{
		// Empty text leaves the current object as it is; "{}" still rebuilds it.
		if(this.listData[ix].Length == 0) return;

		try
		{
			JSONSerializer serializer = new JSONSerializer();
			IPrefs data = (IPrefs)serializer.Deserialize(JSON.Parse(listData[ix]), listPrefs[ix].GetType());
			// Both the list entry and the type's static instance field are replaced, so code
			// reading the static field sees the new object.
			listPrefs[ix] = data;
			
			FieldInfo instanceField = listPrefs[ix].GetType().GetField("instance", BindingFlags.Static | BindingFlags.NonPublic);
			instanceField.SetValue(null, data);
		}
		catch(JSON.Exception e)
		{
			Debug.LogError("[DalrilinPrefs]: " + e.Message + " at line " + e.Line + ".");
		}
	}

	void Save()
	{
		// FileMode.Create truncates the file, so each save rewrites every record as three
		// length-prefixed strings: name, JSON text, and the ToSHA1 text of that JSON.
		using(FileStream stream = File.Open(path, FileMode.Create))
		using(BinaryWriter writer = new BinaryWriter(stream))
		{
			for(int j = 0; j < listData.Count; j++)
			{
				string name = listNames[j];
				string data = listData[j];
				
				writer.Write(name);
				writer.Write(data);
				writer.Write(data.ToSHA1());
			}
		}

		Debug.Log("[DalrilinPrefs]: Saved.");
	}
	
	void Load()
	{
		if(!File.Exists(path)) return;
	 
		string name = string.Empty;
		try
		{
			using(FileStream stream = File.Open(path, FileMode.Open))
			using(BinaryReader reader = new BinaryReader(stream))
			{
				while(reader.BaseStream.Position < reader.BaseStream.Length)
				{
					name = reader.ReadString();
					string data = reader.ReadString();
					string hash = reader.ReadString();

					// A record whose stored hash does not match its data stops reading; records
					// read before it stay in listData.
					if(data.ToSHA1() != hash)
						throw new Exception();

					// Records whose names are no longer registered are skipped.
					int ix = listNames.IndexOf(name); if(ix == -1) continue;
					listData[ix] = data;
				}
			}
		}
		catch
		{
			// name holds the last name read, so it is empty if the failure came before any name
			// was read.
			corruption = name;
		}
		
		Debug.Log("[DalrilinPrefs]: Loaded.");
	}
	
	void ThreadAutoSave()
	{
		while(thread != null)
		{
			lock(signal)
			{
				Monitor.Wait(signal);
				
				Save();
			}
		}
	}

	IEnumerator CoroutineAutoSave()
	{
		while(true)
		{
			for(int i = 0; i < listPrefs.Count; i++)
			{
				// needsSave can also be set by the DataProxy setter, so the next pass pulses even
				// if nothing here was Dirty.
				if(!listPrefs[i].Dirty) continue;
				Serialize(i);
				needsSave = true;
			}
			
			if (needsSave)
			{
				needsSave = false;
				
				lock(Instance.signal)
					Monitor.Pulse(Instance.signal);
			}
			
			yield return timeAutoSave;
		}
	}

	/// <summary>
	/// Exposes each prefs object's JSON text by its type name.
	/// </summary>
	public class DataProxy : IEnumerable, IEnumerable<KeyValuePair<string, string>>
	{
		System.Collections.IEnumerator IEnumerable.GetEnumerator ()
		{
			return GetEnumerator();
		}

		public string this[string name]
		{
			get
			{
				// name must be a registered type name; the object is serialized first, so the text
				// reflects its current field values.
				int ix = Instance.listNames.IndexOf(name);
				Instance.Serialize(ix);
				return Instance.listData[ix];
			}

			set
			{
				int ix = Instance.listNames.IndexOf(name);
				// Replaces the stored text and rebuilds the object from it; the file is written on
				// the next autosave pass.
				Instance.listData[ix] = value;
				Instance.Deserialize(ix);
				Instance.needsSave = true;
			}
		}

		public IEnumerator<KeyValuePair<string, string>> GetEnumerator ()
		{
			for (int i = 0; i < Instance.listNames.Count; i++)
			{
				Instance.Serialize(i);
				yield return new KeyValuePair<string, string>(Instance.listNames[i], Instance.listData[i]);
			}
		}
	}
}
