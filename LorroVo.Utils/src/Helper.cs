/*
 * Two static utilities: raising a message in the host's message system on its main thread, and
 * creating the parent folder of a file path.
 */
using System;
using Quadato.DorvaLix.Base;
using System.IO;
using Quadato.DorvaLix.DataModel;
using Quadato.DorvaLix.DataModel.Graphics;
using Quadato.DorvaLix.DataModel.EObjects;
using Net = Eplan.Net;

namespace LorroVo.Utils
{
    class Helper
    {
        public static void FixMessage(String strMessage, MessageLevel eLevel)
        {
            // The message is raised through the main-thread dispatcher. If no dispatcher is
            // returned, the null-conditional call skips the invoke and the message is dropped.
            var plugInThread = Net.EMainThreadDispatcher.GetMainThreadDispatcher();
            plugInThread?.Invoke(new Action(() =>
            {
                new BaseException(strMessage, eLevel).FixMessage();
            }));
        }

        public static void CreateDirectoryForFilePath(string filePath)
        {
            var filepath = Path.GetDirectoryName(filePath);
            // Only the directory part of the path is created, so a caller can write the file right
            // afterwards.
            if (!Directory.Exists(filepath)) Directory.CreateDirectory(filepath);
        }
    }
}
