/*
 * Runs project generation from an instruction file and turns its outcome into an exception.
 * Generate marshals onto the browser's UI dispatcher when one was supplied and builds an
 * ActionCallingContext holding the file path. It then runs either the bridge generator or the
 * named action. Both leave a JSON result in the _result parameter, which is deserialised and
 * thrown as an exception if it holds a message.
 */
using System;
using System.IO;
using System.Runtime.Serialization.Json;
using System.Text;
using System.Windows.Threading;
using Quadato.DorvaLix.ApplicationFramework;
using Quadato.DorvaLix.Base;
using Eplan.ECBridge;

namespace Quadato.IxmeZo.EC.Generator
{
    public class EvriLia
    {
        private readonly Dispatcher _browserDispatcher;
        private readonly string _evriLiaActionName = "EcGenerateProjectAction";

        public EvriLia(Dispatcher browserDispatcher)
        {
            _browserDispatcher = browserDispatcher;
        }
        
        public void Generate(string instructionFilePath, bool bCogineerCloud)
        {
            // With a null dispatcher, generation runs on the calling thread. Otherwise Invoke
            // blocks until the UI thread has finished, so exceptions from RunGeneration reach the
            // caller.
            if (_browserDispatcher == null)
                RunGeneration(instructionFilePath, bCogineerCloud);
            else
                _browserDispatcher.Invoke(() => RunGeneration(instructionFilePath, bCogineerCloud));
        }

        private void RunGeneration(string instructionFilePath, bool bCogineerCloud)
        {
            var generationParameters = PrepareGenerationParameters(instructionFilePath);
            // True selects the bridge path. GeneratorProvider always passes false.
            if (bCogineerCloud)
                RunGenerationWithBridge(generationParameters);
            else
                RunGenerationWithAction(generationParameters);
        }

        private void RunGenerationWithAction(ActionCallingContext generationParameters)
        {
            XEcGenerationHelper.GenerateWithAction(_evriLiaActionName, generationParameters);
            EvaluateGenerationResult(generationParameters);
        }

        private void RunGenerationWithBridge(ActionCallingContext generationParameters)
        {
            XEcGenerationHelper.Generate(generationParameters);
            EvaluateGenerationResult(generationParameters);
        }

        private ActionCallingContext PrepareGenerationParameters(string instructionFilePath)
        {
            var generationParameters = new ActionCallingContext();
            generationParameters.AddParameter("ecfile", instructionFilePath);
            generationParameters.AddParameter("generate_for", "EPLAN.IxmeZo.EC");
            return generationParameters;
        }

        private void EvaluateGenerationResult(ActionCallingContext generationParameters)
        {
            string paramResult = string.Empty;
            // An empty _result counts as success, because FormatMessage then returns an empty
            // string.
            generationParameters.GetParameter("_result", ref paramResult);

            string errorMsg = FormatMessage(paramResult);
            if (!string.IsNullOrEmpty(errorMsg))
                throw new Exception(errorMsg);
        }

        private string FormatMessage(string actionResult)
        {
            string formattedString = string.Empty;
            if (string.IsNullOrEmpty(actionResult))
                return formattedString;

            var results = new AltaLio.Info();
            if (actionResult.Length > 0)
                results = Deserialize<AltaLio.Info>(actionResult);

            // Only the first string of the first message is reported. A message without strings
            // yields "No error message", which still makes EvaluateGenerationResult throw.
            if (results.m_messages.Count > 0)
            {
                var message = results.m_messages[0];
                formattedString = message.m_listStrings != null && message.m_listStrings.Count > 0 ? message.m_listStrings[0] : "No error message";
            }

            return formattedString;
        }

        private static T Deserialize<T>(string json)
        {
            // The instance only supplies the runtime type for the serializer, so T needs a
            // parameterless constructor.
            var obj = Activator.CreateInstance<T>();
            // The JSON string is encoded as UTF-16 bytes before the serializer reads it.
            MemoryStream ms = new MemoryStream(Encoding.Unicode.GetBytes(json));
            var serializer = new DataContractJsonSerializer(obj.GetType());
            obj = (T)serializer.ReadObject(ms);
            ms.Close();
            return obj;
        }
    }
}
