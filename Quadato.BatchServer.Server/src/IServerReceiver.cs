namespace Quadato.BatchServer.Server
{
    public interface IServerReceiver
    {
        /// <summary>
        /// Empfängt Jobs vom Client
        /// </summary>
        /// <param name="message">Die Clients-Nachricht</param>
        bool ReceiveJob(BSJob message);

        /// <summary>
        /// Gibt den Status des QUADATO -Servers zurück
        /// </summary>
        BSServerState GetStatus();

        /// <summary>
        /// Gibt die Version des QUADATO-Servers zurück
        /// </summary>
        string GetVersion();

        /// <summary>
        /// Abbrruch des Jobs
        /// </summary>
        void CancelJob();

        /// <summary>
        /// Herunterfahren des QUADATO-Servers
        /// </summary>
        void ServerShutdown();

        /// <summary>
        /// Empfang der Joblaufwerk-Pfad aus dem Dispatcher
        /// </summary>
        /// <param name="strJobFileServerPath">Der Pfad zur Job-Datei im QUADATO-Server lokal</param>
        void ReceiveJobFileServerPath(string strJobFileServerPath);
    }
}
