#if MAINWINDOW
using System;
using System.Linq;
using System.Windows.Forms;
using EZResMgr;
using Xunit;

namespace MidaLia.Tests
{
    /// <summary>
    /// The activities' and workers' boards' links: a client's activities of all time from the activities board's lines not booked
    /// yet (RptClientActivitiesHistory), the attendants' report from the workers board (RptServiceWorkers), each computed for its row.
    /// </summary>
    public class ActivityLinksTests
    {
        [Fact]
        public void Boards_AClientsLine_OpensItsActivities_AndTheWorkersBoard_ItsKindsReport()
        {
            using (CTestDb db = new CTestDb())
            {
                BoardsTests.Activities(db, DateTime.Today);
                db.Exec("UPDATE Orders SET iStatus = 1 WHERE iOrderId = 2");
                db.Exec("INSERT INTO ActivitiesJoinExtras (iExtraItemId, iExtraId, iActivityItemId, iActivityId, bStatus) VALUES (1, 30, 1, 1, 1)");
                db.Exec("INSERT INTO Adds (iItemId, iLineId, iOrderId, iExtraId, iQty, iLineStatus) VALUES (1, 4, 2, 30, 2, 1)");
                db.Exec("INSERT INTO ServiceWorkers (iItemId, iWorkerId, sName, iWorkerType) VALUES (1, 7, 'Guy', 2)");
                EventsTests.OnScreen(db, "ActivitiesBoard", frmMain => frmMain.bt_Click("ActivitiesBoard"), frm =>
                {
                    ActivitiesBoard frmBoard = (ActivitiesBoard)frm;
                    frmBoard.RefreshDisplay();
                    Assert.Contains("window.external.RaiseEvent('RptClientActivitiesHistory', '1;2')", frmBoard.sHtml);
                    frmBoard.RaiseEvent("RptClientActivitiesHistory", "1;2");
                    using (frmSimpleHtml frmRpt = Application.OpenForms.OfType<frmSimpleHtml>().Last())
                    {
                        Assert.Single(frmRpt.sHtml.Split(new[] { "class=\"Line\"" }, StringSplitOptions.None).Skip(1));
                        Assert.Contains("Avi Cohen", frmRpt.sHtml);
                    }

                    frmBoard.WorkersBoard();
                    using (Forms.WorkersBoard frmWorkers = Application.OpenForms.OfType<Forms.WorkersBoard>().Last())
                    {
                        Assert.Contains("window.external.RaiseEvent('RptServiceWorkers', '1')", frmWorkers.sHtml);
                        frmWorkers.RaiseEvent("RptServiceWorkers", "1");
                    }
                    using (frmSimpleHtml frmRpt = Application.OpenForms.OfType<frmSimpleHtml>().Last())
                    {
                        Assert.Contains("Rina", frmRpt.sHtml);
                        Assert.Contains("Tal", frmRpt.sHtml);
                        Assert.DoesNotContain("Guy", frmRpt.sHtml);
                    }
                });
            }
        }
    }
}
#endif
