namespace Quadato.IdentityClient.Management
{
    /// <summary>
    /// Commands of the identity client program; sent lower-cased.
    /// </summary>
    public enum CommandType
    {
        SignIn,
        SignOut
    }
}
