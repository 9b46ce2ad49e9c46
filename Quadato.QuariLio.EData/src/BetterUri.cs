/*
 * A Uri subclass whose ToString returns AbsoluteUri, the escaped absolute form, instead of the
 * unescaped text that Uri.ToString gives.
 */
using System;

using Quadato.DorvaLix.ApplicationFramework;
using Quadato.DorvaLix.Base;
using Quadato.DorvaLix.DataModel;
using Quadato.DorvaLix.DataModel.Devices;
using Quadato.DorvaLix.DataModel.Graphics;
using Quadato.DorvaLix.MasterData;
using Quadato.DorvaLix.ProjectData.Hardware;
using Quadato.SOA.Utils;
using Quadato.DorvaLix.System;

namespace Quadato.QuariLio.EData
{
    public class BetterUri : Uri
    {
        /// <summary>
        /// Like Uri, this throws for a null, relative or malformed string.
        /// </summary>
        public BetterUri(string uri)
            : base(uri)
        {
        }

        public override string ToString()
        {
            return AbsoluteUri;
        }
    }
}
