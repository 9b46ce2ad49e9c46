/*
 * Lets a page script send a large base64 archive over several calls. Chunks build up in a string
 * builder, and the final call passes the joined text to the archive handler and then clears the
 * buffer. The expected order is reset, any number of appends, then generate; the instance keeps
 * this state between script calls.
 */
using System.Runtime.InteropServices;
using System.Text;

namespace Quadato.IxmeZo.ECCloud
{
    [ClassInterface(ClassInterfaceType.AutoDual)]
    [ComVisible(true)]
    public class ChunkedEdzHandler
    {
        private StringBuilder _builder;

        /// <summary>
        /// Discards any EDZ content accumulated so far to prepare for given EDZ content.
        /// Should be called before <see cref="AppendEdzContent"/> is called.
        /// </summary>
        public void ResetEdzContent()
        {
            _builder = null;
        }

        /// <summary>
        /// Appends a given EDZ chunk to the <see cref="StringBuilder"/>.
        /// <see cref="ResetEdzContent"/> must be called beforehand.
        /// </summary>
        /// <param name="edzContentChunk">EDZ content as used in <see cref="EdzHandler.GenerateFromEdzWithUseMacroCache"/>.</param>
        public void AppendEdzContent(string edzContentChunk)
        {
            // The first chunk after a reset seeds the builder. Later chunks are appended in call
            // order, so chunks must arrive in sequence.
            if (_builder == null)
            {
                _builder = new StringBuilder(edzContentChunk);
                return;
            }

            _builder.Append(edzContentChunk);
        }

        /// <summary>
        /// Starts generation with EDZ content accumulated from <see cref="AppendEdzContent"/> and empties the <see cref="StringBuilder"/>.
        /// Should be called after <see cref="AppendEdzContent"/>.
        /// </summary>
        public string GenerateWithGivenEdzContent()
        {
            var edzHandler = new EdzHandler();
            var generate = edzHandler.GenerateFromEdzWithUseMacroCache(_builder.ToString());
            ResetEdzContent();

            return generate;
        }
    }
}
