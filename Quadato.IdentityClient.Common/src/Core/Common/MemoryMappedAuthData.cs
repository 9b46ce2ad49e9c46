/*
 * Moves strings between processes through two named memory maps: one for a calling parameter, and
 * one for the encrypted authentication data that AuthDataDpapi.TransmitAuthData sends and
 * AuthDataDpapi.Load reads back. A process first calls CreateParameterSharedMemory or
 * CreateAuthDataSharedMemory, which fixes Global.SharedMemoryId if it is empty and keeps the
 * created map in a static field. The Send and Read methods then open the same name by that id,
 * write or read one length-prefixed UTF-8 string at offset zero, and close their own handles
 * again. No method lets an exception out; each reports an IdentityStatusCode instead.
 */
using Quadato.IdentityClient.Common;
using System;
using System.IO;
using System.IO.MemoryMappedFiles;
using System.Text;

namespace Quadato.IdentityClient.Core.Common
{
    /// <summary>
    /// The API for memory mapped file handling.
    /// </summary>
    public class MemoryMappedAuthData
    {
        /// <summary>
        /// memory mapped file handler. Used if client and producer share the same memory mapped file.
        /// Is released after successful opening and reading.
        /// </summary>
        private static MemoryMappedFile m_memoryMappedCallingParameter;

        /// <summary>
        /// memory mapped file handler. Used if client and producer share the same memory mapped file.
        /// Is released after successful opening and reading.
        /// </summary>
        private static MemoryMappedFile m_memoryMappedAuthData;


        /// <summary>
        /// Named memory maps do not cross processes under Mono: there the map is a file in the temp folder.
        /// </summary>
        private static MemoryMappedFile CreateOrOpenMap(string name, long capacity)
        {
            // On Windows the map lives only while some handle to it is open, which is why the
            // Create methods keep the returned map in a static field until the matching Release
            // call.
            if (Environment.OSVersion.Platform == PlatformID.Win32NT)
            {
                return MemoryMappedFile.CreateOrOpen(name, capacity);
            }
            // Deleting first lets FileMode.CreateNew succeed when a file of that name is left
            // over, so each Create call starts with a new zero-filled file of exactly capacity
            // bytes.
            File.Delete(Path.Combine(Path.GetTempPath(), name));
            return MemoryMappedFile.CreateFromFile(Path.Combine(Path.GetTempPath(), name), FileMode.CreateNew, null, capacity);
        }

        private static MemoryMappedFile OpenExistingMap(string name)
        {
            // Capacity 0 in the non-Windows branch makes the view as large as the existing file,
            // which is the capacity given at creation. Opening a name that was never created
            // throws, and the callers catch this and return an error status.
            return Environment.OSVersion.Platform == PlatformID.Win32NT ? MemoryMappedFile.OpenExisting(name) :
                MemoryMappedFile.CreateFromFile(Path.Combine(Path.GetTempPath(), name), FileMode.Open, null, 0);
        }


        /// <summary>
        /// Send the calling pqrameter.
        /// </summary>
        public static IdentityStatusCode SendCallingParameter(string strCallingParameter)
        {
            // Stays at the unspecified error code for empty input or any failure, such as a
            // missing map or a string longer than the fixed-size view can hold.
            IdentityStatusCode retVal = IdentityStatusCode.SharedMemoryUnspecifiedErrorCode;

            if (!string.IsNullOrWhiteSpace(strCallingParameter))
            {
                try
                {
                    // The name must match the one CreateParameterSharedMemory used, so the sender
                    // needs the same Global.SharedMemoryId as the creator.
                    using (var quadatoCallingParameterMemoryMappedFile = OpenExistingMap(Global.QuadatoMemoryMappedCallingParameterName + Quadato.IdentityClient.Common.Global.SharedMemoryId))
                    {
                        using (MemoryMappedViewStream viewstream = quadatoCallingParameterMemoryMappedFile.CreateViewStream())
                        {
                            using (BinaryWriter bw = new BinaryWriter(viewstream, Encoding.UTF8))
                            {
                                // BinaryWriter prefixes the string with its UTF-8 byte length, so
                                // a reader takes only these bytes even if a longer earlier value
                                // still lies behind them in the map.
                                bw.Write(strCallingParameter);
                                bw.Flush();
                                bw.Close();

                                retVal = IdentityStatusCode.Success;
                            }
                        }
                    }
                }
                catch (Exception) { }
            }

            return retVal;
        }


        /// <summary>
        /// Read the calling pqrameter.
        /// </summary>
        public static IdentityStatusCode ReadCallingParameter(out string strAuthData)
        {
            IdentityStatusCode retVal = IdentityStatusCode.SharedMemoryReadError;

            strAuthData = string.Empty;
            try
            {
                using (var quadatoCallingParameterMemoryMappedFile = OpenExistingMap(Global.QuadatoMemoryMappedCallingParameterName + Global.SharedMemoryId))
                {
                    using (MemoryMappedViewStream viewstream = quadatoCallingParameterMemoryMappedFile.CreateViewStream())
                    {
                        using (BinaryReader reader = new BinaryReader(viewstream, Encoding.UTF8))
                        {
                            // ReadString first reads the length prefix, so a map nobody has
                            // written to, whose bytes are still zero, yields an empty string and
                            // the method keeps SharedMemoryReadError.
                            string strActiveAuthData = reader.ReadString();
                            strAuthData = strActiveAuthData;

                            if (!string.IsNullOrWhiteSpace(strActiveAuthData))
                            {
                                retVal = IdentityStatusCode.Success;
                            }

                            reader.Close();
                        }
                        viewstream.SafeMemoryMappedViewHandle?.Close();
                    }
                }
            }
            catch (Exception) { }
            return retVal;
        }


        /// <summary>
        /// Create a memory mapped file handler for exchanging the calling parameter with processes.
        /// </summary>
        /// <returns>IdentityStatusCode.Success on success else error code.</returns>
        public static IdentityStatusCode CreateParameterSharedMemory()
        {
            // Calling Create again first releases the map held from an earlier call, then creates
            // a new one.
            if (m_memoryMappedCallingParameter != null)
            {
                ReleaseParameterSharedMemory();
            }

            try
            {
                // Once set, the id is reused by both Create methods, so both maps carry the same
                // suffix.
                if (string.IsNullOrWhiteSpace(Global.SharedMemoryId))
                {
                    Global.SharedMemoryId = Guid.NewGuid().ToString();
                }

                // If creation throws, the field stays null because it was released above, and the
                // check below reports SharedMemoryCreationError.
                m_memoryMappedCallingParameter = CreateOrOpenMap(Global.QuadatoMemoryMappedCallingParameterName + Global.SharedMemoryId, Global.SharedMemoryCapacity);
            }
            catch (Exception) { }

            if (m_memoryMappedCallingParameter == null)
            {
                return IdentityStatusCode.SharedMemoryCreationError;
            }

            return IdentityStatusCode.Success;
        }


        /// <summary>
        /// Release the memory mapped file used for exchanging the calling parameter.
        /// </summary>
        public static void ReleaseParameterSharedMemory()
        {
            try
            {
                // The null-conditional check makes Release harmless when nothing was created or it
                // already ran, and setting the field to null afterwards lets Create start over.
                if (m_memoryMappedCallingParameter?.SafeMemoryMappedFileHandle != null)
                {
                    m_memoryMappedCallingParameter.SafeMemoryMappedFileHandle.Close();
                    m_memoryMappedCallingParameter.Dispose();
                    m_memoryMappedCallingParameter = null;
                }
            }
            catch (Exception) { }
        }





        /// <summary>
        /// Send the encrypted auth data.
        /// </summary>
        /// <returns>IdentityStatusCode</returns>
        public static IdentityStatusCode SendAuthData(string strAuthData)
        {
            // Same protocol as SendCallingParameter, but on the auth data map.
            // AuthDataDpapi.TransmitAuthData passes here the JSON that maps a client id to its
            // DPAPI-protected data, after writing that JSON to the cache file.
            IdentityStatusCode retVal = IdentityStatusCode.SharedMemoryUnspecifiedErrorCode;

            if (!string.IsNullOrWhiteSpace(strAuthData))
            {
                try
                {
                    using (var quadatoAuthDataMemoryMappedFile = OpenExistingMap(Global.QuadatoMemoryMappedAuthDataName + Quadato.IdentityClient.Common.Global.SharedMemoryId))
                    {
                        using (MemoryMappedViewStream viewstream = quadatoAuthDataMemoryMappedFile.CreateViewStream())
                        {
                            using (BinaryWriter bw = new BinaryWriter(viewstream, Encoding.UTF8))
                            {
                                bw.Write(strAuthData);
                                bw.Flush();
                                bw.Close();

                                retVal = IdentityStatusCode.Success;
                            }
                        }
                    }
                }
                catch (Exception) { }
            }

            return retVal;
        }

        /// <summary>
        /// Read the encrypted authdata from memory mapped file.
        /// </summary>
        /// <returns>IdentityStatusCode</returns>
        public static IdentityStatusCode ReadAuthData(out string strAuthData)
        {
            // AuthDataDpapi.Load calls this only when asked to, and falls back to the cache file
            // when the string comes back empty or blank.
            IdentityStatusCode retVal = IdentityStatusCode.SharedMemoryReadError;

            strAuthData = string.Empty;
            try
            {
                using (var quadatoAuthDataMemoryMappedFile = OpenExistingMap(Global.QuadatoMemoryMappedAuthDataName + Global.SharedMemoryId))
                {
                    using (MemoryMappedViewStream viewstream = quadatoAuthDataMemoryMappedFile.CreateViewStream())
                    {
                        using (BinaryReader reader = new BinaryReader(viewstream, Encoding.UTF8))
                        {
                            string strActiveAuthData = reader.ReadString();
                            strAuthData = strActiveAuthData;

                            if (!string.IsNullOrWhiteSpace(strActiveAuthData))
                            {
                                retVal = IdentityStatusCode.Success;
                            }

                            reader.Close();
                        }
                        viewstream.SafeMemoryMappedViewHandle?.Close();
                    }
                }
            }
            catch (Exception) { }
            return retVal;
        }



        /// <summary>
        /// Create a memory mapped file handler for exchanging the authdata with processes.
        /// </summary>
        /// <returns>IdentityStatusCode.Success on success else error code.</returns>
        public static IdentityStatusCode CreateAuthDataSharedMemory()
        {
            // Mirrors CreateParameterSharedMemory, but uses Global.SharedAuthDataMemoryCapacity so
            // the auth data map can be sized apart from the parameter map.
            if (m_memoryMappedAuthData != null)
            {
                ReleaseAuthDataSharedMemory();
            }

            try
            {
                if (string.IsNullOrWhiteSpace(Global.SharedMemoryId))
                {
                    Global.SharedMemoryId = Guid.NewGuid().ToString();
                }
                m_memoryMappedAuthData = CreateOrOpenMap(Global.QuadatoMemoryMappedAuthDataName + Global.SharedMemoryId, Global.SharedAuthDataMemoryCapacity);
            }
            catch (Exception) { }

            if (m_memoryMappedAuthData == null)
            {
                return IdentityStatusCode.SharedMemoryCreationError;
            }

            return IdentityStatusCode.Success;
        }


        /// <summary>
        /// Release the memory mapped file used for exchanging the data.
        /// </summary>
        public static void ReleaseAuthDataSharedMemory()
        {
            try
            {
                // Only the auth data map is released here; the parameter map has its own Release
                // method.
                if (m_memoryMappedAuthData?.SafeMemoryMappedFileHandle != null)
                {
                    m_memoryMappedAuthData.SafeMemoryMappedFileHandle.Close();
                    m_memoryMappedAuthData.Dispose();
                    m_memoryMappedAuthData = null;
                }
            }
            catch (Exception) { }
        }
    }
}
