/*
 * Extends the identity response with sign-in details: client ID, authentication and grace-period
 * times, identity token, subject and organization identifiers, access-token expiry and a
 * management service URL. Times default to DateTimeOffset.MinValue and strings to empty, so an
 * unset field can be told apart without null checks.
 */
using System;

namespace Quadato.IdentityClient
{
	/// <summary>
	/// The response of IdentityClient based on the initial substance of the AuthenticationData class contain all input fields 
	/// </summary>
	public class AuthenticationData : IdentityClientResponse
	{
		public string ClientId { get; set; } = string.Empty;
		public DateTimeOffset AuthenticationTime { get; set; } = DateTimeOffset.MinValue;
		public DateTimeOffset GracePeriodStartTime { get; set; } = DateTimeOffset.MinValue;

		public string IdentityToken { get; set; } = string.Empty;

		public string Sub { get; set; } = string.Empty;
		public string OrganizationId { get; set; } = string.Empty;
		public string OrganizationUserId { get; set; } = string.Empty;

		public DateTimeOffset AccessTokenExpiration { get; set; } = DateTimeOffset.MinValue;
		public string ManagementServiceUrl { get; set; } = string.Empty;


		public AuthenticationData()
		{
		}

		/// <summary>
		/// Copies the shared fields through the base copy constructor, then its own; string.Copy
		/// throws on a null string property, but ManagementServiceUrl is assigned directly, so a
		/// null there does not throw.
		/// </summary>
		public AuthenticationData(AuthenticationData data) : base(data)
		{
			ClientId = string.Copy(data.ClientId);
			AuthenticationTime = data.AuthenticationTime;
			GracePeriodStartTime = data.GracePeriodStartTime;

			IdentityToken = string.Copy(data.IdentityToken);

			Sub = string.Copy(data.Sub);
			OrganizationId = string.Copy(data.OrganizationId);
			OrganizationUserId = string.Copy(data.OrganizationUserId);

			AccessTokenExpiration = data.AccessTokenExpiration;
			ManagementServiceUrl = data.ManagementServiceUrl;
		}
	}
}
