/*
 * Creates a directory and any missing parents. The path is split into components, and the
 * recursion climbs to the deepest prefix that already exists, then creates each missing level on
 * the way back.
 */
using System;
using System.IO;
using UnityEngine;

namespace EVDAFEN
{

	public static class FileUtility {
		public static void EnsureDirectoryExists(string path) {
			string[] components = path.Replace(Path.AltDirectorySeparatorChar, Path.DirectorySeparatorChar).Split(Path.DirectorySeparatorChar);
			EnsureDirectoryExists(components, components.Length);
		}

		static void EnsureDirectoryExists(string[] pathComponents, int count)
		{
			if (count == 0) return;

			string currentDir = string.Join(Path.DirectorySeparatorChar.ToString(), pathComponents, 0, count);

			if (!Directory.Exists(currentDir)) {
				EnsureDirectoryExists(pathComponents, count-1);
				Directory.CreateDirectory(currentDir);
			}
		}
	}
}
