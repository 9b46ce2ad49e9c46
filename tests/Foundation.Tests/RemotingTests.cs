/*
 * Checks how CallingContext stores named parameters and that QuadatoResponse keeps them after the
 * context is cleared.
 */
using Quadato.DorvaLix.Remoting;
using Xunit;

namespace Foundation.Tests
{
    public class RemotingTests
    {
        [Fact]
        public void CallingContextKeysIgnoreCase()
        {
            var c = new CallingContext();
            c.Set("Project", "P1");
            // Keys ignore case, so this overwrites "Project" rather than adding a second entry, as
            // Assert.Single confirms.
            c.Set("PROJECT", "P2");
            Assert.True(c.Get("project", out var v));
            Assert.Equal("P2", v);
            Assert.Single(c.Parameters);
            c.Remove("ProJect");
            Assert.False(c.Get("Project", out v));
            Assert.Null(v);
            Assert.False(c.Get("", out v));
        }

        [Fact]
        public void ResponseKeepsParametersWhenContextIsCleared()
        {
            var c = new CallingContext { Message = "done", Succeed = true };
            c.Set("Id", 7);
            // The response takes the parameters, Message and Succeed when it is built, and its
            // lookup also ignores case ("id").
            var r = new QuadatoResponse(c);
            c.Clear(); // what the context's finalizer does
            Assert.True(r.Get("id", out var v));
            Assert.Equal(7, v);
            Assert.Equal("done", r.Message);
            Assert.True(r.Succeed);
        }
    }
}
