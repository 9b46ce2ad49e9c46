// Host stand-in (not the real platform): the user rights management. The user is the login name; the stand-in
// runs without rights management, so no right is granted through it.
using System;

namespace Quadato.DorvaLix.Base
{
    public partial class UserRights
    {
        public string GetUser()
        {
            return Environment.UserName;
        }

        public bool CheckUserRights()
        {
            return false;
        }

        public bool CheckRightFor(string strRight)
        {
            return false;
        }
    }
}
