namespace EZCommon
{
    /// <summary>A room of a room type (tblSIRoomsNames), and whether it is free in the period asked for.</summary>
    public class CRoom
    {
        public short iRoomId;
        public string sRoomName = "";
        public bool bVacancy;
    }
}
