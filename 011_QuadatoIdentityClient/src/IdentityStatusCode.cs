namespace Quadato.IdentityClient {
	/// <summary>
	/// StatusCode of IdentityClient
	/// </summary>
	public enum IdentityStatusCode 
	{
		Failed = -1,
		Success = 0,
		Offline = 1,
		SignInRequired = 2,
		NoAuthentication = 3,
		ConnectionError = 4,
		UnknownError = 5,
		ClientError = 6,
		ServerError = 7,
		IdentityClientNotInitialized = 11,
		UnknownException = 12,
		TimeOut = 13,
		MemoryMappedFileCreationFailed = 14,
		MutexCreationFailed = 15,
		WriteDataIntoSharedMemoryFailed = 16,
		ReadDataFromSharedMemoryFailed = 17,
		UnexpectedException = 18,
		UnsupportedCall = 19,
		IdentityClientProcessCreationFailed = 20,
		IdentityClientProcessCallFailed = 21,
		InvalidSharedMemoryData = 22,
		UserProfileError = 23,
		AuthenticationInterfaceCouldNotBeInitialized = 24,
		TokenManagementInterfaceCouldNotBeInitialized = 25,
		ClientIdNotRegistered = 26,
		AuthDataEmpty = 27,
		InitCefFailed = 28,
	}
}
