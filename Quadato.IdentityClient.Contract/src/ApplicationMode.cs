namespace Quadato.IdentityClient
{
	/// <summary>
	///The interactive version can request the user
	///  for authentication and confirm the consent of scope.
	///
	///The batch version can only use Client ID that was consented beforehand.
	///
	/// </summary>
	public enum ApplicationMode
	{
		Interactive,
		Batch,
		SystemBrowser,
		Embedded
	}
}
