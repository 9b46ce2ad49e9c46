namespace Quadato.IdentityClient.Core
{
    /// <summary>
    /// Response of the identity client program and its sign-in engine.
    /// </summary>
    public class IdentityResponse : IdentityClientResponse
    {
    }
}
