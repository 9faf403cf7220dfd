using System;
using System.Threading;
using EZMisc;

namespace EZdb
{
    /// <summary>Replication (CReplicator) on a thread of its own, awaited: the caller gets whether it succeeded.</summary>
    public static class CDoRepl
    {
        public static bool ReplOnDiferentThread(CInfoToken Token)
        {
            CReplicator Repl = new CReplicator(Token);
            Run(Repl.Replicate);
            return Repl.bStatus;
        }

        public static bool ReplOneTbl_OnDiferentThread(CInfoToken Token, string sTblName, DateTime dtStart)
        {
            CReplicator Repl = new CReplicator(Token);
            Run(() => Repl.ReplOneTbl(sTblName, dtStart));
            return Repl.bStatus;
        }

        /// <summary>One table, the rows changed since dtStart of order iPKEntity (all orders where it is 0).</summary>
        public static bool ReplOneTbl_OnDiferentThread_WithRowCount_WithPKEntity(CInfoToken Token, string sTblName, DateTime dtStart, int iRowCount, int iPKEntity)
        {
            CReplicator Repl = new CReplicator(Token);
            Run(() => Repl.ReplOneTbl(sTblName, dtStart, iPKEntity));
            return Repl.bStatus;
        }

        public static bool ReplSysTblsOnDiferentThread(CInfoToken Token)
        {
            CReplicator Repl = new CReplicator(Token);
            Run(Repl.ReplSysTbls);
            return Repl.bStatus;
        }

        private static void Run(ThreadStart Start)
        {
            Thread thread = new Thread(Start);
            thread.Name = "ReplThread";
            thread.Start();
            thread.Join();
        }
    }
}
