/*
 * An exception type whose only constructor requires a message and inner cause.
 */
using System;

namespace Quadato.IxmeZo.EManage.Exceptions
{
    public class FolderCreationException:Exception
    {
        public FolderCreationException(string msg, Exception innerException) : base(msg, innerException) 
        {

        }
    }
}
