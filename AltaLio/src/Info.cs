/*
 * Accumulates result data for one call in a serializable container: coded messages with their
 * argument strings, plus optional lists of bools, ints, doubles, strings, names and types, each
 * paired with an index field that stays -1 until that list is set. Callers fill it through the add
 * methods in any order. toJSON then turns every DataMember field into one JSON string with
 * DataContractJsonSerializer. exist searches the stored messages. Dispose empties and drops the
 * message list, after which Count and the message methods would hit a null list.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Runtime.Serialization;
using System.Text;
using System.IO;
using System.Runtime.Serialization.Json;

namespace AltaLio
{
    [DataContract]
    public class Info : IDisposable, IInfo
    {
        /// <summary>
        /// Count reads only the message list, and it has no DataMember, so it never appears in the
        /// JSON.
        /// </summary>
        public int Count { get { return m_messages.Count; } }
        /// <summary>
        /// Each entry keeps its code, its message type and the argument strings in the order they
        /// were passed.
        /// </summary>
        [DataMember]
        public List<InfoEntry> m_messages = null;
        [DataMember]
        public List<double> m_doubleValues = null;
        [DataMember]
        public List<string> m_sTypes = null;
        [DataMember]
        public List<string> m_sNames = null;
        [DataMember]
        public List<string> m_stringValues = null;
        [DataMember]
        public List<int> m_intValues = null;
        [DataMember]
        public List<bool> m_boolValues = null;
        [DataMember]
        public byte[] m_byteValues = null;
        /// <summary>
        /// Each m_idx field holds the index the caller passed with the matching list; -1 means that
        /// list was never set.
        /// </summary>
        [DataMember]
        public int m_idxDoubleValues = -1;
        [DataMember]
        public int m_idxNames = -1;
        [DataMember]
        public int m_idxTypes = -1;
        [DataMember]
        public int m_idxStringValues = -1;
        [DataMember]
        public int m_idxIntValues = -1;
        [DataMember]
        public int m_idxBoolValues = -1;
        /// <summary>
        /// Both stay empty unless addJsonData replaces them together.
        /// </summary>
        [DataMember]
        public string m_jsonType = "";
        [DataMember]
        public string m_jsonData = "";

        public Info()
        {
            this.m_messages = new List<InfoEntry>();
            this.m_doubleValues = null;
        }

        /// <summary>
        /// Stores the caller's list reference and replaces any earlier list, so later changes the
        /// caller makes to that list show up in the JSON.
        /// </summary>
        public void add(List<bool> boolValues, int idx)
        {
            this.m_boolValues = boolValues;
            this.m_idxBoolValues = idx;
        }

        public void add(List<int> intValues, int idx)
        {
            this.m_intValues = intValues;
            this.m_idxIntValues = idx;
        }

        public void add(List<double> doubleValues, int idx)
        {
            this.m_doubleValues = doubleValues;
            this.m_idxDoubleValues = idx;
        }

        /// <summary>
        /// Each argument goes into a new list in argument order. A null argument throws
        /// NullReferenceException before the entry is added, leaving m_messages unchanged. Messages
        /// default to ERROR.
        /// </summary>
        public void add(APIError code, string data1, string data2, string data3, string data4, MessageType messageType = MessageType.ERROR)
        {
            InfoEntry s = new InfoEntry
            {
                m_code = code,
                m_listStrings = new List<string>()
                {
                    (string)data1.Clone(),
                    (string)data2.Clone(),
                    (string)data3.Clone(),
                    (string)data4.Clone()
                },
                m_messageType = messageType
            };
            m_messages.Add(s);
        }

        public void add(APIError code, string data1, string data2, string data3, MessageType messageType = MessageType.ERROR)
        {
            InfoEntry s = new InfoEntry
            {
                m_code = code,
                m_listStrings = new List<string>()
                {
                    (string)data1.Clone(),
                    (string)data2.Clone(),
                    (string)data3.Clone()
                },
                m_messageType = messageType
            };
            m_messages.Add(s);
        }

        public void add(APIError code, string data1, string data2, MessageType messageType = MessageType.ERROR)
        {
            InfoEntry s = new InfoEntry
            {
                m_code = code,
                m_listStrings = new List<string>()
                {
                    (string)data1.Clone(), 
                    (string)data2.Clone()
                },
                m_messageType = messageType
            };
            m_messages.Add(s);
        }

        public void add(APIError code, string formattedMessage, MessageType messageType = MessageType.ERROR)
        {

            InfoEntry s = new InfoEntry
            {
                m_code = code,
                m_listStrings = new List<string>()
                {
                    (string)formattedMessage.Clone(),
                },
                m_messageType = messageType
            };
            m_messages.Add(s);
        }

        /// <summary>
        /// The entry keeps a null string list, so exist can never match it.
        /// </summary>
        public void add(APIError code, MessageType messageType = MessageType.ERROR)
        {
            InfoEntry s = new InfoEntry
            {
                m_code = code,
                m_listStrings = null,
                m_messageType = messageType
            };
            m_messages.Add(s);
        }

        /// <summary>
        /// Unlike add(List&lt;int&gt;, int), this replaces the int list with a new one-element
        /// list.
        /// </summary>
        public void addInt(int iValue, int idx)
        {
            m_intValues = new List<int> { iValue };
            m_idxIntValues = idx;

        }
        public void addBool([MarshalAs(UnmanagedType.U1)] bool value, int idx)
        {
            this.m_boolValues = new List<bool> { value };
            this.m_idxBoolValues = idx;
        }

        public void add2Doubles(double d1, double d2, int idx)
        {
            this.m_doubleValues = new List<double> { d1, d2 };
            this.m_idxDoubleValues = idx;
        }
        public void add3Doubles(double d1, double d2, double d3, int idx)
        {
            this.m_doubleValues = new List<double> { d1, d2, d3 };
            this.m_idxDoubleValues = idx;
        }
        /// <summary>
        /// Both lists are created together when names are missing, so the same position in each
        /// holds one name-type pair. This does not set m_idxNames or m_idxTypes.
        /// </summary>
        public void addNameAndType(string sName, string sType)
        {
            if (m_sNames == null)
            {
                this.m_sNames = new List<string>();
                this.m_sTypes = new List<string>();
            }
            this.m_sTypes.Add(sType);
            this.m_sNames.Add(sName);
        }
        public void addStrings(List<string> listStrings, int idx)
        {
            m_stringValues = listStrings;
            this.m_idxStringValues = idx;
        }
        /// <summary>
        /// Appends to the current list, creating it if needed, and overwrites the index with the
        /// latest idx. For example, calls with idx 2 and then 5 leave two strings and index 5.
        /// </summary>
        public void addStrings(string sString, int idx)
        {
            if (m_stringValues == null)
            {
                m_stringValues = new List<string>();
            }
            this.m_stringValues.Add(sString);
            this.m_idxStringValues = idx;
        }
        public void addString(string text, int idx)
        {
            // A null text returns early and keeps whatever strings and index were stored before.
            // Otherwise the earlier strings are discarded.
            if (text == null) return;
            List<string> s = new List<string>();
            this.m_stringValues = s;
            s.Add(text);
            this.m_idxStringValues = idx;
        }
        public void addBytes(Byte[] pBytes)
        {
            this.m_byteValues = pBytes;
        }

        public void addJsonData( string jsonType, string jsonData)
        {
            // If either argument is null, both previous values stay untouched, so type and data
            // always change as a pair.
            if (jsonType == null || jsonData == null) return;
            this.m_jsonType = jsonType;
            this.m_jsonData = jsonData;
        }
        /// <summary>
        /// Replaces any existing names and types with empty lists and assigns consecutive indices:
        /// idx 3 gives types index 3 and names index 4.
        /// </summary>
        public void initNamesAndTypes(int idx)
        {
            this.m_sNames = new List<string>();
            this.m_sTypes = new List<string>();
            this.m_idxTypes = idx;
            this.m_idxNames = idx + 1;
        }
        public string toJSON()
        {
            // Serializes every DataMember field of the runtime type, so lists that were never set
            // appear as null and unset indices as -1. The stream bytes are decoded as UTF-8 to
            // build the returned string.
            DataContractJsonSerializer js = new DataContractJsonSerializer(this.GetType());
            MemoryStream mem = new MemoryStream();
            js.WriteObject(mem, this);
            string s = Encoding.UTF8.GetString(mem.ToArray());
            return s;
        }
        [return: MarshalAs(UnmanagedType.U1)]
        public Boolean exist(APIError code, string data1)
        {
            // Returns true only for an entry with the same code whose strings contain an exact,
            // case-sensitive match of data1.
            foreach (InfoEntry entry in m_messages)
            {
                if (entry.m_code == code && entry.m_listStrings != null && entry.m_listStrings.Contains(data1)) return true;
            }

            return false;
        }
        #region IDisposable Support
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
            {
                // Free other state (managed objects).
                if (m_messages != null)
                {
                    foreach (InfoEntry entry in m_messages)
                    {
                        if (entry.m_listStrings is IDisposable stringsListItem)
                        {
                            stringsListItem.Dispose();
                        }
                    }
                    // Clearing and nulling the list ends the object's use: Count, exist and the
                    // message add methods would then throw NullReferenceException.
                    m_messages.Clear();
                    m_messages = null;
                }
            }
        }
        #endregion
    }
}
