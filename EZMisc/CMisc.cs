/*
 * Static helpers: a fixed "no date" value, a decimal conversion that never throws, a drive-type
 * lookup mapped onto eDriveType_t's numbering, and a date packed into an integer.
 */
using System;

namespace EZMisc
{
    public static class CMisc
    {
        /// <summary>The program's "no date": 2000-01-01.</summary>
        public static DateTime dt20000101()
        {
            return new DateTime(2000, 1, 1);
        }

        public static decimal ToDecimal(object o)
        {
            try
            {
                // null, DBNull and blank strings give 0. Unconvertible values also give 0 through
                // the catch, so "abc" gives 0 and "12.5" gives 12.5, read in the current culture.
                if (o == null || o == DBNull.Value || o.ToString().Trim() == "") return 0;
                return Convert.ToDecimal(o);
            }
            catch { return 0; }
        }

        /// <summary>The kinds of drive, as Windows numbers them.</summary>
        public enum eDriveType_t
        {
            DRIVE_UNKNOWN = 0,
            DRIVE_NO_ROOT_DIR = 1,
            DRIVE_REMOVABLE = 2,
            DRIVE_FIXED = 3,
            DRIVE_REMOTE = 4,
            DRIVE_CDROM = 5,
            DRIVE_RAMDISK = 6
        }

        /// <summary>The kind of the drive sRoot (e.g. "D:"), as eDriveType_t numbers it; DRIVE_NO_ROOT_DIR where there is no such drive.</summary>
        public static int GetDriveType(string sRoot)
        {
            try
            {
                System.IO.DriveInfo oDrive = new System.IO.DriveInfo(sRoot);
                // A drive that is not ready and whose root directory can't be found is reported as
                // having no root, rather than by its kind.
                if (!oDrive.IsReady && !System.IO.Directory.Exists(oDrive.RootDirectory.FullName))
                    return (int)eDriveType_t.DRIVE_NO_ROOT_DIR;
                switch (oDrive.DriveType)
                {
                    case System.IO.DriveType.Fixed: return (int)eDriveType_t.DRIVE_FIXED;
                    case System.IO.DriveType.Removable: return (int)eDriveType_t.DRIVE_REMOVABLE;
                    case System.IO.DriveType.Network: return (int)eDriveType_t.DRIVE_REMOTE;
                    case System.IO.DriveType.CDRom: return (int)eDriveType_t.DRIVE_CDROM;
                    case System.IO.DriveType.Ram: return (int)eDriveType_t.DRIVE_RAMDISK;
                    case System.IO.DriveType.NoRootDirectory: return (int)eDriveType_t.DRIVE_NO_ROOT_DIR;
                    default: return (int)eDriveType_t.DRIVE_UNKNOWN;
                }
            }
            catch
            {
                // Roots that DriveInfo rejects throw and are reported as having no root.
                return (int)eDriveType_t.DRIVE_NO_ROOT_DIR;
            }
        }

        /// <summary>A date as the whole number yyyyMMdd.</summary>
        public static int ToInt32(DateTime dtDate)
        {
            // The year is scaled by 10000 and the month by 100, so month 3, day 7 adds 307. Larger
            // numbers are always later dates.
            return dtDate.Year * 10000 + dtDate.Month * 100 + dtDate.Day;
        }
    }
}
