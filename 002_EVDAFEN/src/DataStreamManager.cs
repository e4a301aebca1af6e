using System.IO;
using UnityEngine;

/// <summary>
/// Opens the level files kept as resources. Each file starts with its format version (16 bits).
/// An entity's parameter block is a 16-bit count, then per parameter its name, its normal value
/// and its expert value as strings.
/// </summary>
public static class DataStreamManager
{
	public static DataInputStream LoadResourceStream(string pPath, ushort pVersion)
	{
		TextAsset asset = Resources.Load(pPath, typeof(TextAsset)) as TextAsset;
		if (asset == null)
		{
			throw new FileNotFoundException("Missing level resource " + pPath);
		}
		DataInputStream stream = new DataInputStream(asset.bytes);
		ushort version = stream.ReadUInt16();
		if (version != pVersion)
		{
			throw new InvalidDataException(pPath + " has version " + version + ", expected " + pVersion);
		}
		return stream;
	}

	/// <summary>
	/// Reads the block even without an entity, so the stream stays in step.
	/// </summary>
	public static void readEntityParametersForObject(Entity pEntity, DataInputStream pStream)
	{
		ushort count = pStream.ReadUInt16();
		for (int i = 0; i < count; i++)
		{
			string name = pStream.ReadString();
			string normal = pStream.ReadString();
			string expert = pStream.ReadString();
			if (pEntity != null)
			{
				pEntity.SetParameter(name, normal, expert);
			}
		}
	}

	/// <summary>
	/// Booleans become 1 and 0, as the entities read them; other values stay as they are.
	/// </summary>
	public static string convertEnumStringsToValue(string pValue)
	{
		switch (pValue.ToLowerInvariant())
		{
			case "true":
				return "1";
			case "false":
				return "0";
			default:
				return pValue;
		}
	}
}
