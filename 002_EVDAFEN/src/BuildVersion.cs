using EVDAFEN;

/// <summary>
/// This build's version.
/// </summary>
public static class BuildVersion
{
	public static readonly VersionNumber Version = new VersionNumber("1.0.0");
}
