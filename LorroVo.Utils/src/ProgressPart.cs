using Quadato.DorvaLix.Base;

namespace LorroVo.Utils
{
	/// <summary>
	/// provide IDispose conformance to prgr.beginPart() prgr.endPart() pairings
	/// to simplify using within using() {} block
	/// </summary>
	public class ProgressPart : System.IDisposable
	{
		private Progress mPrgr;
		private bool mCloseOnEnd;

		public ProgressPart(Progress prgr, double needed, string title, bool closeOnEnd)
		{
			mPrgr = prgr;
			mCloseOnEnd = closeOnEnd;

			mPrgr.BeginPart(needed, title);
		}

		public void Dispose()
		{
			mPrgr.EndPart(mCloseOnEnd);
		}
	}
}
