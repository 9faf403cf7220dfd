namespace EZCommon
{
    /// <summary>The links that an SMS gives a guest to the maker's guest site: the order, and the confirmation of the arrival.</summary>
    public class CSmsFriendlyLinkParams
    {
        /// <summary>The guest site's address.</summary>
        public static string sSiteUrl = "https://guests.midalia.example/";

        /// <summary>The link by which the guest of the order confirms the arrival (bExists 1: the guest confirmed it already).</summary>
        public string ArrivalConfirmation(short iItemId, int iOrderId, short bExists)
        {
            return sSiteUrl + "arrival?i=" + iItemId.ToString() + "&o=" + iOrderId.ToString() + "&e=" + bExists.ToString();
        }

        /// <summary>The link to the order (of its line type) that the guest got by the call back iCallBackInternalKey.</summary>
        public string OrderUrl(short iItemId, int iOrderId, short iLineType, int iCallBackInternalKey)
        {
            return sSiteUrl + "order?i=" + iItemId.ToString() + "&o=" + iOrderId.ToString() + "&t=" + iLineType.ToString() + "&k=" + iCallBackInternalKey.ToString();
        }
    }
}
