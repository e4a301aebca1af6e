using System.Collections.Generic;
using System.Globalization;
using UnityEngine;

/// <summary>
/// Runs the level's scripts: "intro" after the fade-in, and the script named by a flag's number
/// the first time that flag is triggered. A script is a list of commands, one per line:
/// "spawn" brings the level's vessel into play (as a respawn on a restart), "wait seconds" pauses
/// the script in game time, "message key" shows a translated HUD message and "flag number"
/// triggers a flag.
/// </summary>
public class ScriptManager
{
	private class Runner
	{
		public List<string> commands;
		public int next;
		public float waitLeft;
		public bool isRestart;
	}

	private Dictionary<string, List<string>> _scripts = new Dictionary<string, List<string>>();
	private List<Runner> _running = new List<Runner>();

	public void AddScript(string pName, List<string> pCommands)
	{
		_scripts[pName] = pCommands;
	}

	public void RunScript(string pName, bool pIsRestart)
	{
		List<string> commands;
		if (!_scripts.TryGetValue(pName, out commands))
		{
			return;
		}
		Runner runner = new Runner();
		runner.commands = commands;
		runner.isRestart = pIsRestart;
		_running.Add(runner);
		Run(runner);
	}

	public void RunScriptNumber(int pFlag)
	{
		RunScript(pFlag.ToString(CultureInfo.InvariantCulture), false);
	}

	public void Update()
	{
		foreach (Runner runner in _running.ToArray())
		{
			runner.waitLeft -= Time.deltaTime;
			Run(runner);
		}
	}

	private void Run(Runner pRunner)
	{
		while (pRunner.waitLeft <= 0f && pRunner.next < pRunner.commands.Count)
		{
			Execute(pRunner, pRunner.commands[pRunner.next++]);
		}
		if (pRunner.next >= pRunner.commands.Count && pRunner.waitLeft <= 0f)
		{
			_running.Remove(pRunner);
		}
	}

	private void Execute(Runner pRunner, string pCommand)
	{
		string[] parts = pCommand.Split(new char[] { ' ' }, 2);
		string argument = parts.Length > 1 ? parts[1].Trim() : string.Empty;
		switch (parts[0])
		{
			case "spawn":
				StandardVessel vessel = World.vessel as StandardVessel;
				if (vessel != null)
				{
					vessel.InitiateSpawner(VesselSkinType.Normal, pRunner.isRestart, 0, 0, 0);
				}
				break;
			case "wait":
				pRunner.waitLeft = float.Parse(argument, CultureInfo.InvariantCulture);
				break;
			case "message":
				World.hud.ShowMessage(Language.Get(argument), false);
				break;
			case "flag":
				World.TriggerFlag(int.Parse(argument, CultureInfo.InvariantCulture));
				break;
			default:
				Debug.LogWarning("Unknown script command: " + pCommand);
				break;
		}
	}
}
