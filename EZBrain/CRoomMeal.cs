namespace EZBrain
{
    /// <summary>The diners of a room at one meal.</summary>
    public class CRoomMeal
    {
        /// <summary>
        /// Head counts by age group; the remark starts empty rather than null.
        /// </summary>
        public int iAdults;
        public int iChilds;
        public int iInfants;
        public string sRemark = "";
    }
}
