/*
 * Routes coded generator messages. Each message is formatted, graded by ApiErrorClassifier as
 * error, warning or trace, and kept in memory with a timestamp. It is also copied into the shared
 * IInfo unless it is a trace, and handed to EPLAN through BaseException. Depending on the settings
 * and the code, recording a message can end the run by throwing. Afterwards, LogMessagesToFile
 * writes the kept messages, filtered by the configured log level, to typical.log in
 * TypicalLogFolder and can open that file.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using Quadato.DorvaLix.Base;

namespace AltaLio
{
    public class GenerationInfoManager : IGenerationInfoManager, IDisposable
    {
        private const string TypicalLogFileName = "typical.log";

        private readonly bool _breakGenerationOnError;
        private readonly IApiErrorClassifier _errorClassifier;
        private readonly IInfo _info;        
        private bool _disposed;
        /// <summary>
        /// Keeps every message, traces included, in the order added; only LogMessagesToFile reads
        /// it.
        /// </summary>
        private readonly List<GeneratorMessage> _messages;
        private readonly MessageFormatter _messagesFormatter;
        private readonly LogLevel _logLevel;
        private readonly bool _showLog;

        #region Конструкторы

        public GenerationInfoManager(IInfoManagerSettings settings, MessageFormatter messageFormatter, IInfo info)
        {
            _breakGenerationOnError = settings.BreakOnErrors;
            _logLevel = settings.LogLevel;
            _showLog = settings.ShowLog;
            _info = info;
            _messages = new List<GeneratorMessage>();
            _errorClassifier = new ApiErrorClassifier();
            _messagesFormatter = messageFormatter;
        }

        #endregion

        #region Реализация IGenerationInfoManager

        /// <summary>
        /// Checks in priority order: error or stopper wins over warning, and warning wins over
        /// trace. A code the classifier places in none of these is treated as Error.
        /// </summary>
        public MessageLevel GetMessageLevel(APIError errorCode)
        {
            if (_errorClassifier.IsError(errorCode) || _errorClassifier.IsGenerationStopper(errorCode))
                return Quadato.DorvaLix.Base.MessageLevel.Error;

            if (_errorClassifier.IsWarning(errorCode))
                return MessageLevel.Warning;

            return _errorClassifier.IsTrace(errorCode) ? MessageLevel.Trace : MessageLevel.Error;
        }

        #endregion

        #region Реализация IDisposable

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        #endregion

        #region Реализация IInfoManager

        public void AddMessage(APIError errorCode, params string[] args)
        {
            var messageText = _messagesFormatter.FormatMessage(errorCode, args);
            // With Source "Sheet1", Row "4" and text "Wire missing", the result is "Sheet1[4] Wire
            // missing". The prefix always contains the brackets, so the filter only removes an
            // empty formatted text.
            messageText = string.Join(" ",
                new[] {Source + "[" + Row + "]", messageText}.Where(s => !string.IsNullOrEmpty(s)));
            AddMessageInternal(errorCode, messageText);
        }

        public void AddMessageWithoutSourceInformation(APIError errorCode, params string[] args)
        {
            var messageText = _messagesFormatter.FormatMessage(errorCode, args);
            AddMessageInternal(errorCode, messageText);
        }

        private void AddMessageInternal(APIError errorCode, string messageText)
        {
            
            var messageLevel = GetMessageLevel(errorCode);

            // Trace messages stay only in the local list. Every other message is also stored in
            // IInfo, always as MessageType.ERROR whatever its level.
            if (messageLevel != MessageLevel.Trace)
                _info.add(errorCode, messageText, MessageType.ERROR);

            var exception = new BaseException(messageText, messageLevel);
            exception.FixMessage();

            var dateTime = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss,fff");

            GeneratorMessage message =
                new GeneratorMessage(dateTime, errorCode, messageLevel, messageText);

            // The message is stored before either throw, so the message that ends the run still
            // reaches the log and IInfo.
            _messages.Add(message);

            // When breaking on errors is enabled, a code that is both an error and a stopper
            // throws GenerationBreakOnErrorException, because this check comes first. Stoppers end
            // the run regardless of the setting.
            if (_breakGenerationOnError && _errorClassifier.IsError(errorCode))
            {
                throw new GenerationBreakOnErrorException();
            }
            if (_errorClassifier.IsGenerationStopper(errorCode))
            {
                throw new GenerationStopperException();
            }
        }

        /// <summary>
        /// Путь к папке с typical.log файлом.
        /// </summary>
        public string TypicalLogFolder { get; set; }

        /// <summary>
        /// Источник исключения. Перегружается в параметре.
        /// </summary>
        public string Source { get; set; }

        /// <summary>
        /// Номер строки исключения. Может перегружаться в параметре.
        /// </summary>
        public string Row { get; set; }

        public void LogMessagesToFile()
        {
            // A missing or null folder skips writing entirely, including opening the log.
            if (!Directory.Exists(TypicalLogFolder)) return;

            string text = string.Empty;
            if (_logLevel == LogLevel.NoMessages)
                text = string.Format("{0} \t LogLevel: {1}", MessageLevel.Message, _logLevel);
            else
            {
                // LogLevel.Messages keeps everything. Other levels keep messages whose numeric
                // MessageLevel is at least the log level's numeric value. Each line is the
                // GeneratorMessage's string form.
                var enumerable = _messages.Where(msg => _logLevel == LogLevel.Messages || (int)msg.MessageLevel >= (int)_logLevel);
                text = string.Join(Environment.NewLine, enumerable);
            }
            // Overwrites any previous typical.log.
            File.WriteAllText(Path.Combine(TypicalLogFolder, TypicalLogFileName), text);

            // Process.Start with a file path opens the file in the program associated with its
            // extension.
            if (_showLog)
                Process.Start(Path.Combine(TypicalLogFolder, TypicalLogFileName));
        }
        /// <summary>
        /// Only marks the object disposed; no field is released here, so repeat calls return early.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (_disposed)
                return;
            

            _disposed = true;
        }
        ~GenerationInfoManager()
        {
            Dispose(true);
        }
        #endregion
    }
}
