using System;
using EZCommon;

namespace EZdb
{
    /// <summary>The clients, the greetings and the mails.</summary>
    public partial class CMdb
    {
        /// <summary>The property's name in that language: the property keeps one name (Items.sName).</summary>
        public string ItemName(short iItemId, eLang_t eLang)
        {
            // eLang is not used: every language gets the same name.
            return ItemName(iItemId);
        }
    }
}
