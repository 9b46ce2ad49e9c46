/*
 * Exception hierarchy so callers can catch any batch-server error as BSException, or tell
 * client-side failures from server-side ones.
 */
using System;

namespace Quadato.BatchServer
{
  public class BSException : Exception 
  {
    public BSException(string message) : base(message)
    {
    }
  };

  public class BSClientException : BSException
  {
    public BSClientException(string message) : base(message)
    {
    }
  }

  public class BSServerException : BSException
  {
    public BSServerException(string message) : base(message)
    {
    }
  };
}
