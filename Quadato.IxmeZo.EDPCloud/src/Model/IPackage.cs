/*
 * Common shape of every package: its items and self-validation.
 */
using System.Collections.Generic;

namespace Quadato.IxmeZo.EDPCloud.Model
{
    public interface IPackage
    {
        IEnumerable<IItem> Items { get; set; }
        Result Validate();
    }
}
