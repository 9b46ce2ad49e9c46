/*
 * Carries the common result of identity operations: user display data, message and error text,
 * cookies, service URLs and API version, environment, access and refresh tokens, and a status
 * code. String properties start empty rather than null. IsSuccess depends on StatusCode alone, so
 * a response is successful only when StatusCode equals IdentityStatusCode.Success, whatever Error
 * holds.
 */
namespace Quadato.IdentityClient
{
	/// <summary>
	/// The response of IdentityClient
	/// </summary>
	public class IdentityClientResponse
	{
		public string DisplayName { get; set; } = string.Empty;
		public string Email { get; set; } = string.Empty;
		public string OrganizationName { get; set; } = string.Empty;

		public string Message { get; set; } = string.Empty;
		public string Error { get; set; } = string.Empty;
		public string Cookies { get; set; } = string.Empty;

		public string IdentityServiceUrl { get; set; } = string.Empty;
		public string ConfigurationServiceUrl { get; set; } = string.Empty;
		public string ConfigurationServiceApiVersion { get; set; } = string.Empty;
		public string Environment { get; set; } = string.Empty;

		public string AccessToken { get; set; } = string.Empty;
		public string RefreshToken { get; set; } = string.Empty;

		public IdentityClientResponse()
		{
		}

		/// <summary>
		/// Passes each string through string.Copy, so a null data or a null string property in it
		/// throws; AuthenticationData uses this constructor to copy the shared fields.
		/// </summary>
		public IdentityClientResponse(IdentityClientResponse data)
		{
			DisplayName = string.Copy(data.DisplayName);
			Email = string.Copy(data.Email);
			OrganizationName = string.Copy(data.OrganizationName);

			Message = string.Copy(data.Message);
			Error = string.Copy(data.Error);
			Cookies = string.Copy(data.Cookies);

			IdentityServiceUrl = string.Copy(data.IdentityServiceUrl);
			ConfigurationServiceUrl = string.Copy(data.ConfigurationServiceUrl);
			ConfigurationServiceApiVersion = string.Copy(data.ConfigurationServiceApiVersion);
			Environment = string.Copy(data.Environment);

			AccessToken = string.Copy(data.AccessToken);
			RefreshToken = string.Copy(data.RefreshToken);
			StatusCode = data.StatusCode;
		}

		public IdentityStatusCode StatusCode { get; set; }
		public bool IsSuccess => StatusCode == IdentityStatusCode.Success;
	}
}
