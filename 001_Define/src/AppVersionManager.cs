/*
 * Reads the app and server version strings and splits each dotted string into release, major and
 * minor integers, keeping the original text as well.
 */
using UnityEngine;

public class AppVersionManager : ISingleton<AppVersionManager>
{
	public class VersionInfo
	{
		public int releaseNumber;
		public int majorNumber;
		public int minorNumber;
        public string version = "0.0.0";
	}

    public VersionInfo appVersion = new VersionInfo();
    public VersionInfo serverVersion = new VersionInfo();

	public void Init(	string appVersion, string serverVersion )
    {
		parseVersion( appVersion 	, ref this.appVersion );
        parseVersion( serverVersion , ref this.serverVersion );
    }

	private void parseVersion( string version, ref VersionInfo versionInfo )
	{
		string[] parseVersion = version.Split( '.' );
		versionInfo.version = version;
		versionInfo.releaseNumber 	= Util.toInt(parseVersion[ 0 ] );
		versionInfo.majorNumber 	= Util.toInt(parseVersion[ 1 ] );
		versionInfo.minorNumber	 	= Util.toInt(parseVersion[ 2 ] );
	}
}
