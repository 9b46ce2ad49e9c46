using System;
using System.IO;
using System.Collections.Generic;

using Quadato.DorvaLix.Base;

using System.ComponentModel;
using System.Security.Policy;
using System.Windows.Forms;

namespace Quadato.SOA.Utils
{
/*
 * The error manager is responsible for displaying messages
 * 
 * there are several levels of messages
 * 
 *  Error                   ::  write << PIB_OK, because there is some return code causing the message
 *  Warning                 ::  write << PIB_OK, because there is some return code causing the message
 *  Debug message           ::  write<<PIB_OK  only on writemode  (>>)
 *  Debug multiline messsage ::  write<<PIB_OK  only on writemode  (>>)
 */

	// base : just for the file output
	public class ErroMan : BasicErroMan
	{
        public ErroMan(Options options)
            : base(options)
		{
			if (mOptions.DebugLevel  == 0 || mOptions.LogPath == null || mOptions.LogPath.Length == 0)
                return;
			if (mOptions.LogPath == "-")
			{
				mTextWriter = Console.Out;
			}
			else
			{
				mTextWriter = new StreamWriter(Environment.ExpandEnvironmentVariables(mOptions.LogPath), true, System.Text.Encoding.Unicode);
			}
			setDebug(PIB_OK, "Using the following options:");
			foreach (string key in mOptions.Properties.Keys)
				setDebug(PIB_OK, "\"-" + key + "\"=\"" + mOptions.Properties[key] + "\"");
		}
	}

    /// <summary>
    /// Klasse, die als Container für Exceptions verwendet wird. Die Elemente des Contexts zeigt
    /// den context in dem die Exceptions geworfen wurden und die Exception an sich.
    /// Wird verwendet um beispielsweise beim import von Elementen die Exceptions zu sammeln
    /// und dann in Listenform auszugeben.
    /// </summary>
    public class ExceptionContext
    {
        private string context;
        private Exception exception;

        // Konstruktor
        // cnt contain the information where the exception had been happend and in which context, e.g.: "ItemsManager.getItem"
        // ex contain according exception
        public ExceptionContext(string cnt, Exception ex)
        {
            this.context = cnt;
            this.exception = ex;
        }

        // Property - Context
        public string Context { get { return this.context; } }

        // Property - exception
        public Exception Except { get { return this.exception; } }
    }

    /// <summary>
    /// Sammler um Exceptions aggregiert in einer sog. MessageBox auszuben.
    /// </summary>
    public class ExceptionCollector
    {
        private List<ExceptionContext> exceptionList;
        private string mCaption;

        // Konstruktor
        // Caption for the MessageBox
        public ExceptionCollector(string caption)
        {
            this.exceptionList = new List<ExceptionContext>();
            this.mCaption = caption;
        }

        // Anzahl der gesammelten Exceptions kann abgefragt werden
        public int count()
        {
            return exceptionList.Count;
        }

        // Methode um die Exception-Context-Struktur hinzuzfügen
        public void add(string context, Exception ex)
        {
            var exc = new ExceptionContext(context, ex);
            exceptionList.Add(exc);
        }

        // Methode um alle gesammelten Exceptions in einer einzigen MessageBox auszugeben
        // Ausgegeben werden maximal 4 Exceptions
        public DialogResult showMessageBox()
        {
            var sb = new System.Text.StringBuilder();
            var context = string.Empty;

            if (exceptionList != null)
            {
                if (exceptionList.Count > 0)
                {
                    sb.AppendLine(Properties.Resources.ReuestImportFailedMessage1);

                    // Exceptions standardmäßig begrenzen, damit der Benutzer nicht ewig klicken muss
                    var max = 4;

                    for (var i = 0; i < exceptionList.Count; i++)
                    {
                        // Beenden wenn bereits die max-Anzahl erreicht wurde
                        if (i >= max)
                        {
                            break;
                        }

                        var ec = exceptionList[i];
                        sb.AppendLine(ec.Except.Message);
                    }

                    // Noch eine Anzahl wie viele nicht gezeigt wurden
                    var noshown = exceptionList.Count - max;
                    if (noshown > 0)
                    {
                        sb.AppendLine(String.Format(Properties.Resources.RequestImportFailedMessage2, noshown.ToString()));
                    }
                }
                else
                {
                    // Wenn keine Exceptions gefunden wurden, werden sie auch nicht angezeigt
                    return DialogResult.OK;
                }
            }
            else
            {
                // Wenn keine Container vorhanden sind, werden sie auch nicht angezeigt
                return DialogResult.OK;
            }

            // Jetzt alle Exceptions in einer Message-Box ausgeben
            return EMessageBox.ShowError(null, sb.ToString(), mCaption);
        }


        // Gibt alle gesammelten Exception-Contexte zurück
        public ExceptionContext[] ExceptionContexts { get { return exceptionList.ToArray(); } }
    }
}
