/// <summary>
/// Returns the app version string that BuildInformation.Load reads from Resources.
/// </summary>
public class AppSystemUtlity
{
	public static string getAppVersion()
	{
		return BuildInformation.Load();
	}
}
