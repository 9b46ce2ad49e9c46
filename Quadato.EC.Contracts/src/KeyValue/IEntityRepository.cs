using System;
using System.Collections.Generic;

namespace Quadato.EC.Contracts.KeyValue
{
	/// <summary>Interface to save and read key value based data.</summary>
    public interface IEntityRepository
	{
		/// <summary>Save a value with the given type an id</summary>
		/// <param name="nType">An internal type number.</param>
		/// <param name="guidKey">Unique id for the object.</param>
		/// <param name="anData">Data to save.</param>
        /// <return>Return true if the data could be saved, otherwise false.</return>
        bool WriteData(int nType, Guid guidKey, byte[] anData);

        /// <summary>Read a value with the given type an id</summary>
		/// <param name="nType">An internal type number.</param>
		/// <param name="guidKey">Unique id for the object.</param>
		/// <return>Return the data values or null if the data could not be read.</return>
        byte[] ReadData(int nType, Guid guidKey);

        /// <summary>Read a value with a given type</summary>
        /// <param name="type">An internal type number.</param>
        /// <return>Return a dictionary with key,data (empty if no data found).</return>
        Dictionary<Guid, byte[]> ReadData(int type);

        /// <summary>Determines where the storage for the KeyValue data is available or not.</summary>
        /// <param name="displayMessage">the message to display. empty string by default.</param>
        /// <returns>True if the storage is available (i.e. if this QUADATO module is properly licensed), else false.</returns>
        bool IsStorageAvailable(out string displayMessage);
	}
}
