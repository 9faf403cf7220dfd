namespace EZdb
{
    /// <summary>A line of information about a room (RoomInfo), sent to the online service.</summary>
    public class CRoomInfoLine
    {
        /// <summary>
        /// Set this before InsUpd; the line is sent through it.
        /// </summary>
        public CWebService Service;
        public short iItemId;
        public int iLineId;
        public short iRoomId;
        public short iLineType;
        /// <summary>
        /// Starts as "" so an unset text is sent as empty, not null.
        /// </summary>
        public string sValue = "";
        public bool bBold;
        public bool bDeleted;

        /// <summary>Answers the line's number at the service (a new one where iLineId is 0).</summary>
        public int InsUpd()
        {
            return Service.InsUpdRoomInfo(iItemId, iLineId, iRoomId, iLineType, sValue, bBold, bDeleted);
        }
    }
}
