using System;
using EZCommon;

namespace EZdb
{
    /// <summary>The clients, the greetings and the mails (issue 12).</summary>
    public partial class CMdb
    {
        /// <summary>The property's name (Items.sName); "" where it is unknown.</summary>
        public string ItemName(short iItemId, eLang_t eLang)
        {
            return ExecuteScaler("SELECT sName FROM Items WHERE iItemId = " + iItemId.ToString()) ?? "";
        }
    }
}
