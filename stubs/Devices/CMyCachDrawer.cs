// Stand-in for the cash drawer of the station's cash register (EZResMgr.CMyCachDrawer), a device that isn't here: it opens
// the drawer named in the settings (sCashDrawer) only as a state of its own. README: "Stand-ins".
namespace EZResMgr
{
    public class CMyCachDrawer
    {
        public string sDeviceName = "";
        public bool bDeviceOpen;
        public int iTimesOpened;

        /// <summary>Takes the drawer sDeviceName; false where none is named.</summary>
        public bool Open(string a_sDeviceName)
        {
            sDeviceName = a_sDeviceName ?? "";
            bDeviceOpen = sDeviceName.Length > 0;
            return bDeviceOpen;
        }

        /// <summary>Opens the drawer (counted); false where no drawer was taken.</summary>
        public bool OpenDrawer()
        {
            if (!bDeviceOpen)
                return false;
            iTimesOpened++;
            return true;
        }

        public void Close()
        {
            bDeviceOpen = false;
        }
    }
}
