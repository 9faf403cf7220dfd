/*
 * Sends a room's fields to the online service through the CWebService given at construction.
 */
using EZdb;

namespace EZMisc
{
    /// <summary>A room of a room type, written to the online service.</summary>
    public class CSIRoomOnLine : CSIRoom
    {
        private CWebService _Service;
        private short _iItemId;

        public CSIRoomOnLine(CWebService a_Service, short a_iItemId)
        {
            _Service = a_Service;
            _iItemId = a_iItemId;
        }

        public override bool InsUpd(short iItemId)
        {
            // Sends the argument iItemId, not _iItemId; any result above zero counts as saved.
            return _Service.InsUpdSIRoom(iItemId, iSubItemId, iRoomId, sRoomName, iSort, iBlockSort, cPropertyOwnerPercent, cManagementFee, dtCreated, dtEnd) > 0;
        }
    }
}
