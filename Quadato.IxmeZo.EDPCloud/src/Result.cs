/*
 * Collects errors, warnings and a string or item payload from operations and turns them into one
 * JSON reply. Callers merge nested results through AddOperationResult, which dispatches on the
 * runtime type, and call PrepareData once at the end. Whether any error was recorded decides if
 * the reply carries errors or the payload; the string payload stays Finished when nothing replaces
 * it.
 */
using Quadato.DorvaLix.Base;
using Quadato.IxmeZo.EDPCloud.Converters;
using Quadato.IxmeZo.EDPCloud.Model;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Quadato.IxmeZo.EDPCloud
{
    public class Result
    {
        internal const string FINISHED = "Finished";
        private readonly List<string> _errorMessages;
        private readonly List<string> _warningMessages;
        /// <summary>
        /// Stays Finished unless a string operation result or a valid nested Result replaces it.
        /// </summary>
        private string _strDataResult = FINISHED;
        private IEnumerable<IItem> _itemDataResult;
        public Result()
        {
            _errorMessages = new List<string>();
            _warningMessages = new List<string>();
        }
        /// <summary>
        /// Only errors count; warnings never make a Result invalid.
        /// </summary>
        public bool IsNotValid
        {
            get
            {
                return _errorMessages.Count > 0;
            }
        }
        internal void AddWarningMessage(string message, string traceMessage = "")
        {
            FixMessage(message, MessageLevel.Warning, traceMessage);
            _warningMessages.Add(message);
        }

        /// <summary>
        /// Returns this, so validators can add an error and return the same Result in one
        /// statement.
        /// </summary>
        internal Result AddErrorMessage(string message, string traceMessage = "")
        {
            FixMessage(message, MessageLevel.Error, traceMessage);
            _errorMessages.Add(message);
            return this;
        }

        /// <summary>
        /// A non-empty trace text is passed first at plain message level, then the main message at
        /// the given level.
        /// </summary>
        internal static void FixMessage(string message,
            MessageLevel level, string traceMessage = "")
        {
            if (!string.IsNullOrEmpty(traceMessage))
                new BaseException(traceMessage, MessageLevel.Message).FixMessage();
            new BaseException(message, level).FixMessage();
        }

        /// <summary>
        /// Handles null, string, item sequences, Result and SysMessagesCollection, and any other
        /// type has no effect; a later string or item list overwrites an earlier one.
        /// </summary>
        public void AddOperationResult<T>(T result)
        {
            if (result == null)
                return;

            if (result is string)
            {
                _strDataResult = result.ToString();
                return;
            }

            // Copied into a new list, so later changes to the source sequence do not reach this
            // result.
            if (result is IEnumerable<IItem> items)
            {
                _itemDataResult = new List<IItem>(items);
                return;
            }

            if (result is Result inner)
            {
                // From a valid nested Result only its string data is taken, and its items and
                // warnings are not carried over. From an invalid one only its errors are taken;
                // for example, a nested Result with two errors adds both and leaves this string
                // data unchanged.
                if (inner._errorMessages.Count == 0)
                    _strDataResult = inner._strDataResult;
                else
                {
                    foreach (var message in inner._errorMessages)
                        _errorMessages.Add(message);
                }
                return;
            }

            if (result is SysMessagesCollection innerSysList)
            {
                if (innerSysList.Count <= 0)
                    return;

                // Each entry becomes an error, with its message formatted into the general-failure
                // text.
                foreach (BaseException message in innerSysList)
                    _errorMessages.Add(string.Format(Resources.IDS_ERR_GENERAL_FAILURE, message.Message));
            }

        }

        public string PrepareData()
        {
            DataContainer dataToSerialize = new DataContainer();

            // Errors take priority. Items are sent only when there are no errors and at least one
            // item exists; otherwise the string data is sent, even when an empty item list was
            // set.
            if (_errorMessages.Count == 0 && _itemDataResult != null && _itemDataResult.Any())
            {
                dataToSerialize.SetItemResult(_itemDataResult);

                return JsonConvert.SerializeObject(dataToSerialize, new JsonSerializerSettings
                {
                    ContractResolver = new DynamicContractResolver("itemsData", "stringData")
                });
            }
            else if (_errorMessages.Count > 0)
            {
                PrepareErrorMessage(dataToSerialize);
                return JsonConvert.SerializeObject(dataToSerialize);
            }
            else
            {
                dataToSerialize.StringResult = _strDataResult;
                return JsonConvert.SerializeObject(dataToSerialize, new JsonSerializerSettings
                {
                    ContractResolver = new DynamicContractResolver("stringData", "itemsData")
                });
            }
        }

        private void PrepareErrorMessage(DataContainer dataToSerialize)
        {
            foreach (var msg in _errorMessages)
            {
                // A leading code is split off when a capital S appears at index 0 to 4 and seven
                // characters fit from there. Example: "S001234 Missing" gives code S001234 and
                // message " Missing"; "Missing part" has no capital S, so the code is empty and
                // the whole text becomes the message.
                int indexOfS = msg.IndexOf('S');
                int codeLenght = 7;
                int messageStart = indexOfS + codeLenght;

                if (indexOfS < 0 || indexOfS > 4 || msg.Length < messageStart)
                {
                    indexOfS = 0;
                    codeLenght = 0;
                    messageStart = 0;
                }
                string code = msg.Substring(indexOfS, codeLenght);
                string message = msg.Substring(messageStart);
                dataToSerialize.Errors.Add(new Error { Message = message, Code = code });
            }
        }

        private class Error
        {
            [JsonProperty(PropertyName = "code")]
            public string Code { get; set; }

            [JsonProperty(PropertyName = "message")]
            public string Message { get; set; }

        }
        private class Warning
        {
            [JsonProperty(PropertyName = "code")]
            public string Code { get; set; }

            [JsonProperty(PropertyName = "message")]
            public string Message { get; set; }
        }

        private class DataContainer
        {
            [JsonProperty(PropertyName = "itemsData")]
            public IEnumerable<IItem> Items { get; private set; }

            /// <summary>
            /// Json.NET picks up ShouldSerialize methods by property name, so items and string data
            /// are omitted whenever errors exist, and errors are omitted when the list is empty.
            /// </summary>
            public bool ShouldSerializeItems()
            {
                return !Errors.Any();
            }

            [JsonProperty(PropertyName = "stringData")]
            public string StringResult { get; set; }

            public bool ShouldSerializeStringResult()
            {
                return !Errors.Any();
            }
            [JsonProperty(PropertyName = "errors")]
            public List<Error> Errors { get; set; } = new List<Error>();

            public bool ShouldSerializeErrors()
            {
                return Errors.Any();
            }

            /// <summary>
            /// It has no ShouldSerialize method, so the default settings used in the error branch
            /// write it as an empty list.
            /// </summary>
            [JsonProperty(PropertyName = "warnings")]
            public List<Warning> Warnings { get; set; } = new List<Warning>();

            public void SetItemResult(IEnumerable<IItem> items)
            {
                Items = new List<IItem>(items);
            }
        }
    }
}
