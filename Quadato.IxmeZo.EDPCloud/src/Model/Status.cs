/*
 * Enumerates four status values and attaches lower-case string names to three of them for
 * serialization.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using System.Runtime.CompilerServices;
using System.Runtime.Serialization;

namespace Quadato.IxmeZo.EDPCloud.Model
{
  public enum Status : int
  {
    /// <summary>
    /// Undefined is 0, so any Status left unset holds this value.
    /// </summary>
    Undefined,
    [EnumMember(Value = "existequal")]
    ExistEqual,
    [EnumMember(Value = "existnotequal")]
    ExistNotEqual,
    [EnumMember(Value = "notexist")]
    NotExist
  }
}
