/*
 * Checks the static InstanceRegistry, which binds an interface type to one implementation object,
 * and a Newtonsoft.Json round trip of VariantReference.
 */
using Newtonsoft.Json;
using Quadato.EC.Contracts.Common;
using Quadato.EC.Contracts.Macro;
using Xunit;

namespace Foundation.Tests
{
    public class ContractsTests
    {
        class Rpc : IRpcProvider
        {
            public string Last;
            public string CallAction(string action) { Last = action; return "ok"; }
        }

        [Fact]
        public void RegistryGivesBoundImplementationAndRefusesUnbound()
        {
            // The registry is static, so it is cleared before and after use to keep other tests'
            // bindings out.
            InstanceRegistry.Clear();
            Assert.Null(InstanceRegistry.GetImplementationOrNull<IRpcProvider>());
            // Unbound lookups differ by method: the OrNull form gives null, while the plain form
            // throws InterfaceNotBoundException.
            Assert.Throws<InterfaceNotBoundException>(() => InstanceRegistry.GetImplementation<IRpcProvider>());

            var rpc = new Rpc();
            InstanceRegistry.SetImplementation(typeof(IRpcProvider), rpc);
            Assert.Equal("ok", InstanceRegistry.GetImplementation<IRpcProvider>().CallAction("SomeAction"));
            Assert.Equal("SomeAction", rpc.Last);

            InstanceRegistry.Clear();
            Assert.Null(InstanceRegistry.GetImplementationOrNull<IRpcProvider>());
        }

        [Fact]
        public void VariantReferenceJsonRoundTrip()
        {
            var v = new VariantReference(new MacroReference("M.ema", "abc"), 2, 3) { Version = 1 };
            // Serializing and reading back must keep the constructor values, the Version set by
            // the initializer, and the nested MacroReference fields.
            var back = JsonConvert.DeserializeObject<VariantReference>(JsonConvert.SerializeObject(v));
            Assert.Equal(2, back.VariantId);
            Assert.Equal(3, back.RepresentationTypeId);
            Assert.Equal(1, back.Version);
            Assert.Equal("M.ema", back.MacroReference.FileName);
            Assert.Equal("abc", back.MacroReference.CheckSum);
            Assert.Equal("C", VariantReference.GetVariantNameFromId(back.VariantId));
        }
    }
}
