using System;
using System.Threading;

namespace EZdb
{
    /// <summary>Starts a replication (CReplicator) on a thread of its own, so that the screen goes on.</summary>
    public static class CDoRepl
    {
        public static void ReplOnDiferentThread(EZMisc.CInfoToken _Token)
        {
            Start(() => new CReplicator(_Token).Replicate());
        }

        public static void ReplOneTbl_OnDiferentThread(EZMisc.CInfoToken _Token, string sTable, DateTime dtFrom)
        {
            Start(() => new CReplicator(_Token).Replicate(sTable, dtFrom));
        }

        private static void Start(ThreadStart fnRepl)
        {
            Thread th = new Thread(fnRepl);
            th.IsBackground = true;
            th.Start();
        }
    }
}
