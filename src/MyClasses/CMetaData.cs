using System;
using System.Collections.Generic;
using System.Linq;
using System.Data;

using EZMisc;
using EZdb;

using EZCommon;
using static EZCommon.eViewEntityMetaData;
using static EZMisc.sMisc;
using eHostingType_t = EZCommon.eHostingType_t;

namespace MidaLia.MyClasses
{
    /// <summary>
    /// Maps a CMetaDataKey to display text. Entries are stored under Key.ToString(), so two keys
    /// with the same string form share one entry.
    /// </summary>
    public class CMetaData
    {
        private Dictionary<string, string> lst = new Dictionary<string, string>();

        public bool ContainsKey(CMetaDataKey Key)
        {
            return lst.ContainsKey(Key.ToString());
        }
        /// <summary>
        /// Returns an empty string for a missing key instead of throwing, so callers cannot tell a
        /// missing key from a stored empty value.
        /// </summary>
        public string GetValue(CMetaDataKey Key)
        {
            try
            {
                return lst[Key.ToString()];
            }
            catch (Exception)
            {
                return "";
            }
        }
        /// <summary>
        /// Returns false instead of throwing when the key string is already present. The first
        /// value stored under a key is kept.
        /// </summary>
        public bool Add(CMetaDataKey Key, string sValue)
        {
            bool bRes = true;

            try
            {
                lst.Add(Key.ToString(), sValue);
            }
            catch
            {
                bRes = false;
            }
            return bRes;
        }
        /// <summary>
        /// Adds the id-to-text pairs for one entity type of item iItemId. Nothing is cleared first,
        /// and a repeated call leaves existing entries unchanged because Add rejects duplicates.
        /// </summary>
        public void Fill(CInfoToken _Token, eMetaData_EntityType_t eEntityType, short iItemId, CMdb _mdb)
        {
            String sSQL = "";
            DataSet ds;
            DataRow dr;
            String sKey, sValue;
            CMetaDataKey oKey;
            String sTblName;


            switch (eEntityType)
            {
                case eMetaData_EntityType_t.SelfCust_0:
                case eMetaData_EntityType_t.SelfCust_1:
                case eMetaData_EntityType_t.SelfCust_2:
                    {
                        // The table name comes from the enum name, e.g. SelfCust_1 becomes
                        // "CustField1".
                        sTblName = eEntityType.ToString();
                        sTblName = sTblName.Replace("SelfCust_", "CustField");
                        // The placeholders are out of argument order: {1} is the table name and
                        // {0} is the item id. The query uses the token item's iItemId, while the
                        // keys use the iItemId passed in.
                        sSQL = string.Format("select iStatusId as iKey, sDesc as sValue from tblStatus where sTblName = '{1}' and iItemId = {0}", _Token.GetItem(iItemId).iItemId, sTblName);
                        // Assumes the result has at least one table. An empty result adds nothing.
                        ds = _mdb.ds(sSQL);
                        for (int i = 0; i < ds.Tables[0].Rows.Count; i++)
                        {
                            dr = ds.Tables[0].Rows[i];
                            oKey = new CMetaDataKey();
                            oKey.iItemId = iItemId;
                            oKey.iKey = Convert.ToInt32(dr["iKey"]);
                            oKey.eMetaData_EntityType = eEntityType;
                            Add(oKey, dr["sValue"].ToString());
                        }
                    }
                    break;
                case eMetaData_EntityType_t.Clerk:
                    {
                        // Users are read under the real parent item, but the keys are stored under
                        // iItemId.
                        sSQL = string.Format("select iUserId as iKey, sFullName as sValue from Users where iItemId = {0}", _Token.GetItem(iItemId).iRealParentItemId);
                        ds = _mdb.ds(sSQL);
                        for (int i = 0; i < ds.Tables[0].Rows.Count; i++)
                        {
                            dr = ds.Tables[0].Rows[i];
                            oKey = new CMetaDataKey();
                            oKey.iItemId = iItemId;
                            oKey.iKey = Convert.ToInt32(dr["iKey"]);
                            oKey.eMetaData_EntityType = eEntityType;
                            Add(oKey, dr["sValue"].ToString());
                        }
                        // The hosting-type entries are added after the database rows. If a user id
                        // equals one of these enum values, this Add fails and the user's name
                        // stays.
                        Add(new CMetaDataKey(iItemId, eEntityType, (int)eHostingType_t.Admin), _Token.Dictionary.Translate(eHostingType_t.Admin.ToString()));
                        Add(new CMetaDataKey(iItemId, eEntityType, (int)eHostingType_t.Local), _Token.Dictionary.Translate(eHostingType_t.Local.ToString()));
                        Add(new CMetaDataKey(iItemId, eEntityType, (int)eHostingType_t.ChnlMgr), _Token.Dictionary.Translate(eHostingType_t.ChnlMgr.ToString()));
                    }
                    break;
                case eMetaData_EntityType_t.OrderLineType:
                    Add(new CMetaDataKey(iItemId, eEntityType, Convert.ToInt32(eOrderLineType_t.library)), _Token.Dictionary.Translate(eOrderLineType_t.library.ToString()));
                    Add(new CMetaDataKey(iItemId, eEntityType, Convert.ToInt32(eOrderLineType_t.Channel)), _Token.Dictionary.Translate(eOrderLineType_t.Channel.ToString()));
                    Add(new CMetaDataKey(iItemId, eEntityType, Convert.ToInt32(eOrderLineType_t.Site)), _Token.Dictionary.Translate(eOrderLineType_t.Site.ToString()));
                    break;
                case eMetaData_EntityType_t.SalesSegment:
                    {
                        sSQL = string.Format("select iStatusId as iKey, sDesc as sValue from tblStatus where sTblName = 'SalesSegment' and iItemId = {0}", iItemId);
                        ds = _mdb.ds(sSQL);
                        for (int i = 0; i < ds.Tables[0].Rows.Count; i++)
                        {
                            dr = ds.Tables[0].Rows[i];
                            oKey = new CMetaDataKey();
                            oKey.iItemId = iItemId;
                            oKey.iKey = Convert.ToInt32(dr["iKey"]);
                            oKey.eMetaData_EntityType = eEntityType;
                            Add(oKey, dr["sValue"].ToString());
                        }
                        break;
                    }
                case eMetaData_EntityType_t.Advertiser:
                    {
                        // Advertisers are read under the parent item, but the keys are stored
                        // under iItemId.
                        sSQL = string.Format("select iAdvertiserId as iKey, sDesc as sValue from Advertisers where iItemId = {0}", _Token.GetItem(iItemId).iParentItemId);
                        ds = _mdb.ds(sSQL);
                        for (int i = 0; i < ds.Tables[0].Rows.Count; i++)
                        {
                            dr = ds.Tables[0].Rows[i];
                            oKey = new CMetaDataKey();
                            oKey.iItemId = iItemId;
                            oKey.iKey = Convert.ToInt32(dr["iKey"]);
                            oKey.eMetaData_EntityType = eEntityType;
                            Add(oKey, dr["sValue"].ToString());
                        }
                        break;
                    }
                case eMetaData_EntityType_t.SubItem:
                    {
                        sSQL = string.Format("select iSubItemId as iKey, sName as sValue from SubItems where iItemId = {0}", iItemId);
                        ds = _mdb.ds(sSQL);
                        for (int i = 0; i < ds.Tables[0].Rows.Count; i++)
                        {
                            dr = ds.Tables[0].Rows[i];
                            oKey = new CMetaDataKey();
                            oKey.iItemId = iItemId;
                            oKey.iKey = Convert.ToInt32(dr["iKey"]);
                            oKey.eMetaData_EntityType = eEntityType;
                            Add(oKey, dr["sValue"].ToString());
                        }
                        break;
                    }
                case eMetaData_EntityType_t.Room:
                    {
                        sSQL = string.Format("select iRoomId as iKey, sRoomName as sValue from tblSIRoomsNames where iItemId = {0}", iItemId);
                        ds = _mdb.ds(sSQL);
                        for (int i = 0; i < ds.Tables[0].Rows.Count; i++)
                        {
                            dr = ds.Tables[0].Rows[i];
                            oKey = new CMetaDataKey();
                            oKey.iItemId = iItemId;
                            oKey.iKey = Convert.ToInt32(dr["iKey"]);
                            oKey.eMetaData_EntityType = eEntityType;
                            Add(oKey, dr["sValue"].ToString());
                        }
                        break;
                    }
                case eMetaData_EntityType_t.BoardBase:
                    // Board base codes are stored as literal codes and are not translated.
                    Add(new CMetaDataKey(iItemId, eEntityType, (int)eMidaLiaMisc.eBoardBase_t.RO), "RO");
                    Add(new CMetaDataKey(iItemId, eEntityType, (int)eMidaLiaMisc.eBoardBase_t.BB), "BB");
                    Add(new CMetaDataKey(iItemId, eEntityType, (int)eMidaLiaMisc.eBoardBase_t.HB), "HB");
                    Add(new CMetaDataKey(iItemId, eEntityType, (int)eMidaLiaMisc.eBoardBase_t.FB), "FB");
                    break;
                case eMetaData_EntityType_t.Status:
                    // Note that "canceled" is lowercase while "Active" is not, so each needs its
                    // own dictionary entry.
                    Add(new CMetaDataKey(iItemId, eEntityType, (int)eMidaLiaMisc.eReservationStatus_t.Active), _Token.Dictionary.Translate("Active"));
                    Add(new CMetaDataKey(iItemId, eEntityType, (int)eMidaLiaMisc.eReservationStatus_t.Canceled), _Token.Dictionary.Translate("canceled"));
                    break;
                case eMetaData_EntityType_t.RoomStatus:
                    // The built-in statuses are added before the database rows. A RoomStatus row
                    // with the same id is then dropped and the built-in text wins, the opposite
                    // order to Clerk.
                    Add(new CMetaDataKey(iItemId, eEntityType, (int)eMidaLiaMisc.eRoomStatus_t.Reserved), _Token.Dictionary.Translate("reserved"));
                    Add(new CMetaDataKey(iItemId, eEntityType, (int)eMidaLiaMisc.eRoomStatus_t.Confirmed), _Token.Dictionary.Translate("confirmed"));
                    Add(new CMetaDataKey(iItemId, eEntityType, (int)eMidaLiaMisc.eRoomStatus_t.CheckedIn), _Token.Dictionary.Translate("CheckedIn"));
                    Add(new CMetaDataKey(iItemId, eEntityType, (int)eMidaLiaMisc.eRoomStatus_t.CheckedOut), _Token.Dictionary.Translate("CheckedOut"));
                    sSQL = "select iStatusId as iKey, sDesc as sValue from RoomStatus where iItemId = " + iItemId;
                    ds = _mdb.ds(sSQL);
                    for (int i = 0; i < ds.Tables[0].Rows.Count; i++)
                    {
                        dr = ds.Tables[0].Rows[i];
                        oKey = new CMetaDataKey();
                        oKey.iItemId = iItemId;
                        oKey.iKey = Convert.ToInt32(dr["iKey"]);
                        oKey.eMetaData_EntityType = eEntityType;
                        Add(oKey, dr["sValue"].ToString());
                    }
                    break;
                case eMetaData_EntityType_t.Dept:
                    #region Dept
                    bool bContinue = true;
                    CDeptsList oDepts = new CDeptsList(_Token);
                    oDepts.LoadFromDB(iItemId, _Token.GetItem(iItemId).iParentItemId, _mdb, _Token.eLang);
                    // Unlike the other branches, this loop stops at the first failed Add, so every
                    // department after a duplicate id is skipped.
                    for (int i = 0; bContinue && i < oDepts.lstDepts.Count; i++)
                    {
                        CDept oDept = (CDept)oDepts.lstDepts[i];

                        oKey = new CMetaDataKey();
                        oKey.iItemId = iItemId;
                        oKey.iKey = Convert.ToInt32(oDept.iDeptId);
                        oKey.eMetaData_EntityType = eEntityType;
                        bContinue = Add(oKey, oDept.sDesc);
                    }
                    break;
                    #endregion
                // These types add no entries.
                case eMetaData_EntityType_t.Client:
                case eMetaData_EntityType_t.Agent:
                case eMetaData_EntityType_t.Company:
                case eMetaData_EntityType_t.Extra:
                default:
                    break;
            }
        }
    }
}
