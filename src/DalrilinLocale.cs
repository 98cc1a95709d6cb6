/*
 * Loads one string table per JSON language file in Awake and serves lookups from the selected
 * table. Changing LanguageID swaps the table and calls Localize on every registered
 * tk2dTextMeshLocalizer so shown text refreshes. Localizers add and remove themselves through the
 * static methods.
 */
using System.Collections.Generic;
using UnityEngine;

public class DalrilinLocale : DalrilinSingleton<DalrilinLocale>
{
	[SerializeField]
	private TextAsset[] languageFiles;

	private Dictionary<string, string>              	 language;
	private int                                    		 languageID = -1;
	private List<Dictionary<string, string>>        	 languages  = new List<Dictionary<string, string>>();
	private List<tk2dTextMeshLocalizer>               	 localizers = new List<tk2dTextMeshLocalizer>();

	public static int LanguageID
	{
		get
		{
			return Instance.languageID;
		}

		set
		{
			// An unchanged ID returns early, so the localizers are not refreshed again.
			if (value == Instance.languageID)
				return;
			
			// The ID is passed through Mod with the language count before indexing, while the
			// comparison above uses the raw value.
			Instance.languageID = value.Mod(Instance.languages.Count);
			Instance.language   = Instance.languages[Instance.languageID];

			for (int i = 0; i < Instance.localizers.Count; i++)
			{
				Instance.localizers[i].Localize();
			}
		}
	}

	public static System.Collections.ObjectModel.ReadOnlyCollection<Dictionary<string, string>> Languages
	{
		get
		{
			return new System.Collections.ObjectModel.ReadOnlyCollection<Dictionary<string, string>>(Instance.languages);
		}
	}

	public static string Get(string key)
	{
		if(!Instance.language.ContainsKey(key))
		{
            Debug.LogError("[DalrilinLocale]: Missing key '" + key + "'.");

            // A missing key logs an error and returns the key prefixed with "$", so untranslated
            // text shows on screen instead of being blank.
            return "$" + key;
		}

		return Instance.language[key];
	}

	public static void AddLocalizer(tk2dTextMeshLocalizer textMeshLocalizer)
	{
		Instance.localizers.Add(textMeshLocalizer);
	}

	public static void RemoveLocalizer(tk2dTextMeshLocalizer textMeshLocalizer)
	{
		Instance.localizers.Remove(textMeshLocalizer);
	}

	private void Awake()
	{
		try
		{
			for (int i = 0; i < languageFiles.Length; i++)
			{
				// A JSON.Exception in any file stops loading at that file; tables parsed before it
				// stay, and languageID is set to 0 only when every file parses.
				JSON json = JSON.Parse(languageFiles[i].text);
				Dictionary<string, string> language = new Dictionary<string, string>();

				foreach (KeyValuePair<string, JSON> keyValue in json)
				{
					language[keyValue.Key] = (string)keyValue.Value;
				}

				languages.Add(language);
			}

			languageID = 0;
			language = languages[0];
		} 
		catch (JSON.Exception exception)
		{
			Debug.LogError("[DalrilinLocale]: " + exception.Message + " at line " + exception.Line + ".");
		}
	}
}
