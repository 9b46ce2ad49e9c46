/*
 * Turns each package of a manifest into a ReceivedPart that holds its key, alternate key and P8
 * part number, and stores it as a base-class object. getAllParts then filters that collection back
 * to ReceivedPart instances, in the order they were added.
 */
using System.Collections.Generic;

namespace LorroVo.Utils
{
	public class ReceivedObj
	{
		public ReceivedObj()
		{
		}
	}

	public class ReceivedPart : ReceivedObj
	{
		private string m_partNr;
		private string m_uniqueId;
		private string m_p8partnr;

		public string PartNr
		{
			get { return m_partNr; }
			set { m_partNr = value; }
		}

		public string UniqueID
		{
			get { return m_uniqueId; }
			set { m_uniqueId = value; }
		}

		public string P8PartNr
		{
			get { return m_p8partnr; }
			set { m_p8partnr = value; }
		}
	}

	public class ReceivedObjects
	{
		#region Attributes

		private List<ReceivedObj> m_ReceivedObjects = new List<ReceivedObj>();

		#endregion

		/// <summary>
		/// Only appends and never clears, so reading the same manifest twice stores each of its
		/// packages twice.
		/// </summary>
		public void interpretManifestAsParts(ref Manifest manifest)
		{
			// create received objects
			foreach (Package package in manifest.getAllPackages())
			{
				ReceivedPart receivedPart = new ReceivedPart();
				receivedPart.PartNr = package.Key;
				receivedPart.UniqueID = package.AltKey;
				receivedPart.P8PartNr = package.P8PartNr;

				m_ReceivedObjects.Add(receivedPart);
			}
		}

		public List<ReceivedPart> getAllParts()
		{
			List<ReceivedPart> list = new List<ReceivedPart>();

			foreach (ReceivedObj receivedObj in m_ReceivedObjects)
			{
				ReceivedPart receivedPart;
				// The as-cast yields null for any entry that is not a ReceivedPart, and such
				// entries are skipped.
				receivedPart = receivedObj as ReceivedPart;

				if (receivedPart != null)
				{
					list.Add(receivedPart);
				}
			}

			return list;
		}
	}
}
