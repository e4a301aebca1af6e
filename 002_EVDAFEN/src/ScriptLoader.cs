using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Reads the level scripts from the "scripts" resource into a ScriptManager. A line "[name]"
/// starts a script for every level, "[name level]" one for that level only, which wins over the
/// former; blank lines and lines starting with '#' are skipped.
/// </summary>
public class ScriptLoader : IDisposable
{
	private ScriptManager _manager;

	public ScriptLoader(ScriptManager pManager)
	{
		_manager = pManager;
	}

	public void LoadScripts(int pLevelNum)
	{
		TextAsset asset = Resources.Load("scripts", typeof(TextAsset)) as TextAsset;
		if (asset == null)
		{
			return;
		}
		Dictionary<string, List<string>> shared = new Dictionary<string, List<string>>();
		Dictionary<string, List<string>> own = new Dictionary<string, List<string>>();
		List<string> current = null;
		foreach (string raw in asset.text.Split('\n'))
		{
			string line = raw.Trim();
			if (line.Length == 0 || line.StartsWith("#"))
			{
				continue;
			}
			if (line.StartsWith("[") && line.EndsWith("]"))
			{
				string[] header = line.Substring(1, line.Length - 2).Split(' ');
				current = new List<string>();
				if (header.Length == 1)
				{
					shared[header[0]] = current;
				}
				else if (header[1] == pLevelNum.ToString())
				{
					own[header[0]] = current;
				}
				else
				{
					current = null;
				}
				continue;
			}
			if (current != null)
			{
				current.Add(line);
			}
		}
		foreach (KeyValuePair<string, List<string>> script in shared)
		{
			_manager.AddScript(script.Key, script.Value);
		}
		foreach (KeyValuePair<string, List<string>> script in own)
		{
			_manager.AddScript(script.Key, script.Value);
		}
	}

	public void Dispose()
	{
		_manager = null;
	}
}
