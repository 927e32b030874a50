namespace Jalbebex.Ttg.Noon
{
	/// <summary>
	/// Die Stufen, die Teamwork beim Start nacheinander durchläuft.
	/// </summary>
	public enum Stage
	{
		CheckServiceStatus,
		CheckVersion,
		CheckLicense,
		CheckSchool,
		CheckAccount,
		GetUsers,
		DownloadFiles,
		Ready
	}
}
