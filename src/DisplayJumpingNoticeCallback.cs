using EZCommon;

namespace MidaLia
{
    /// <summary>Shows a notice whose time came on the main window, from another thread.</summary>
    public delegate void DisplayJumpingNoticeCallback(short iItemId, int iNoticeId, string sMsg, int iOrderId, eOrderLineType_t eOrderType, int iClientId);
}
