/*
 * Describes a package that also carries a part number and a checksum, both readable and writable
 * by callers.
 */
using Quadato.IxmeZo.EDPCloud.Exceptions;
using Quadato.IxmeZo.EDPCloud.RestClient;
using Quadato.IxmeZo.EDPCloud.RestClient.Model.ApiResponse;
using Quadato.IxmeZo.EDPCloud.RestClient.Request;
using System;

namespace Quadato.IxmeZo.EDPCloud.Model
{
  public interface IPartPackage : IPackage
  {
    String PartNumber { get; set; }
    String CheckSum { get; set; }
  }
}
