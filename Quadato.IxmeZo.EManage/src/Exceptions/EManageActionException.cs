/*
 * Wraps an EmanageActionResult in an exception so a failed action's result travels up to a catch
 * block.
 */
using Quadato.IxmeZo.EManage.Models;
using System;

namespace Quadato.IxmeZo.EManage.Exceptions
{
  [Serializable]
  public class EManageActionException : Exception
  {
    public EManageActionException(EmanageActionResult emanageActionResult)
    {
      EmanageActionResult = emanageActionResult;
    }

    public EmanageActionResult EmanageActionResult { get; }
  }
}
