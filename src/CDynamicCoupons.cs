/*
 * Creates, activates, reloads and renders dynamic coupons. Each coupon is a header row in
 * CouponLines plus zero or more extra rows in CouponLinesLines, keyed by the coupon item and
 * iCouponInternalKey. Ins and ActivateDynamicCoupon write either as SQL text through _mdb or, when
 * _Service is set, through the web service, while LoadFromDB always reads through _mdb. sXML turns
 * a loaded coupon into an XML report document, pulling language, parameter texts, logo settings,
 * names and extra descriptions from the database. lstCouponExtras is the shared state: Ins writes
 * its entries, LoadFromDB refills it and sXML walks it.
 */
using System;
using System.Data;
using System.Collections;
using System.Xml;
using EZCommon;
using EZdb;
using EZBrain;
using EZMisc;

namespace MidaLia
{
    /// <summary>
    /// The SQL paths key every row by iCouponItemId, while the service calls for the header and for
    /// activation pass iItemId.
    /// </summary>
    public class CDynamicCoupon
    {
        public CMdb _mdb;
        public CWebService _Service;
        public short iItemId;
        public short iCouponItemId;
        /// <summary>
        /// Stays 0 until Ins assigns it. LoadFromDB and ActivateDynamicCoupon use it to find the
        /// stored row.
        /// </summary>
        public int iCouponInternalKey;
        public int iSeriesId;
        public short iCouponId;
        public int iClientId;
        public string sCouponNo;
        public ArrayList lstCouponExtras;
        public int iGuestClientId;
        public decimal cValue;
        public DateTime dtValidEnd;
        public DateTime dtCreated;
        public int iCreatedBy;
        /// <summary>
        /// Loaded from iStatus and written to the XML as bActive. Ins does not read it.
        /// </summary>
        public bool bStatus = true;

        /// <summary>
        /// A scratch buffer for the SQL text each method builds; sXML declares its own local
        /// instead.
        /// </summary>
        private string sSQL;

        /// <summary>
        /// The list exists from construction, so Ins and sXML can iterate a coupon with no extras.
        /// </summary>
        public CDynamicCoupon()
        {
            lstCouponExtras = new ArrayList();
        }

        /// <summary>
        /// Returns the new iCouponInternalKey, or 0 if the header, any extra or anything else
        /// failed. The key is reset first so that a stale value is never returned.
        /// </summary>
        public int Ins()
        {
            bool b = true;
            iCouponInternalKey = 0;
            try
            {
                if (_Service == null)
                {
                    sSQL = "INSERT INTO CouponLines (iItemId, iSeriesId, iCouponId, iCouponInternalKey, sCouponNo, iStatus, iClientId, cValue, iGuestClientId, dtValidEnd, dtCreated, iCreatedBy) " +
                        "VALUES(@iItemId, @iSeriesId, @iCouponId, @iCouponInternalKey, '@sCouponNo', @iStatus, @iClientId, @cValue, @iGuestClientId, '@dtValidEnd', '@dtCreated', @iCreatedBy)";
                    sSQL = sSQL.Replace("@iItemId", iCouponItemId.ToString());
                    sSQL = sSQL.Replace("@iSeriesId", iSeriesId.ToString());
                    sSQL = sSQL.Replace("@iCouponId", iCouponId.ToString());
                    sSQL = sSQL.Replace("@iClientId", iClientId.ToString());
                    // The direct path always stores status 1, so a coupon inserted here is already
                    // active.
                    sSQL = sSQL.Replace("@iStatus", "1");
                    sSQL = sSQL.Replace("@iGuestClientId", iGuestClientId.ToString());
                    // Invariant culture keeps a point as the decimal separator, so 12.5 is written
                    // as 12.5 rather than 12,5, which would split into two values in the SQL list.
                    sSQL = sSQL.Replace("@cValue", cValue.ToString(System.Globalization.CultureInfo.InvariantCulture));
                    sSQL = sSQL.Replace("@dtValidEnd", dtValidEnd.ToString("yyyy-MM-dd"));
                    sSQL = sSQL.Replace("@dtCreated", dtCreated.ToString("yyyy-MM-dd HH:mm:ss"));
                    sSQL = sSQL.Replace("@iCreatedBy", iCreatedBy.ToString());

                    // The key is the maximum plus one for this coupon item only, read just before
                    // the insert, so each item numbers its coupons separately.
                    string sMaxSQL = "select max(iCouponInternalKey) from CouponLines where iItemId = @iItemId";
                    sMaxSQL = sMaxSQL.Replace("@iItemId", iCouponItemId.ToString());
                    try
                    {
                        // If the maximum cannot be read, the key starts from 0 and the coupon gets
                        // key 1.
                        iCouponInternalKey = Convert.ToInt32(_mdb.ExecuteScaler(sMaxSQL));
                    }
                    catch
                    {
                        iCouponInternalKey = 0;
                    }
                    iCouponInternalKey++;

                    // The coupon number is substituted after the key is known. A null number
                    // throws here, and the outer catch returns 0.
                    sSQL = sSQL.Replace("@sCouponNo", sCouponNo.ToString().Replace("'", "''"));
                    sSQL = sSQL.Replace("@iCouponInternalKey", iCouponInternalKey.ToString());
                    b = _mdb.ExecuteSQL(sSQL);

                    if (b == true)
                    {
                        for (int i = 0; i < lstCouponExtras.Count; i++)
                        {
                            CDynamicCouponExtra _Extra = (CDynamicCouponExtra)lstCouponExtras[i];
                            // Each extra row is stored with iIndex equal to its position in the
                            // list, not the extra's own iIndex field.
                            sSQL = "INSERT INTO CouponLinesLines (iItemId, iCouponInternalKey, iIndex, iExtraItemId, iExtraId, iQty, dtUpdate, bIsPackageHeader, bPackageWithLina, bIsPackageLine) " +
                                "VALUES(@iItemId, @iCouponInternalKey, @iIndex, @iExtraItemId, @iExtraId, @iQty, '@dtUpdate', @bIsPackageHeader, @bPackageWithLina, @bIsPackageLine)";
                            sSQL = sSQL.Replace("@iItemId", iCouponItemId.ToString());
                            sSQL = sSQL.Replace("@iCouponInternalKey", iCouponInternalKey.ToString());
                            sSQL = sSQL.Replace("@iIndex", i.ToString());
                            sSQL = sSQL.Replace("@iExtraItemId", _Extra.iExtraItemId.ToString());
                            sSQL = sSQL.Replace("@iExtraId", _Extra.iExtraId.ToString());
                            sSQL = sSQL.Replace("@iQty", _Extra.iQty.ToString());
                            sSQL = sSQL.Replace("@dtUpdate", System.DateTime.Now.ToString("yyyy-MM-dd HH:mm"));
                            sSQL = sSQL.Replace("@bIsPackageHeader", _Extra.bIsPackageHeader ? "1" : "0");
                            sSQL = sSQL.Replace("@bPackageWithLina", _Extra.bPackageWithLina ? "1" : "0");
                            sSQL = sSQL.Replace("@bIsPackageLine", _Extra.bIsPackageLine ? "1" : "0");
                            // The statement runs before b is tested, so every extra is still
                            // attempted after an earlier failure. A single failure still makes the
                            // method return 0.
                            b = _mdb.ExecuteSQL(sSQL) && b;
                        }
                    }
                    if (b == false)
                        iCouponInternalKey = 0;
                }
                else
                {
                    // The service assigns and returns the key. A result of zero or below means the
                    // header was not stored, and then no extras are sent.
                    iCouponInternalKey = _Service.InsUpdCouponLines(iItemId, Convert.ToInt16(iSeriesId), iCouponId, iCouponInternalKey, sCouponNo, Convert.ToInt16(0), cValue, iGuestClientId, dtValidEnd, dtCreated, iCreatedBy);
                    b = iCouponInternalKey > 0;
                    if (b == true)
                    {
                        for (int i = 0; i < lstCouponExtras.Count; i++)
                        {
                            CDynamicCouponExtra _Extra = (CDynamicCouponExtra)lstCouponExtras[i];
                            // The same ordering applies here. A quantity above 32767 makes
                            // Convert.ToInt16 throw, and the outer catch then returns 0.
                            b = (_Service.InsUpdCouponLinesLines(iCouponItemId, iCouponInternalKey, Convert.ToInt16(i), _Extra.iExtraItemId, _Extra.iExtraId, Convert.ToInt16(_Extra.iQty), _Extra.bIsPackageHeader, _Extra.bPackageWithLina, _Extra.bIsPackageLine) > 0) && b;
                        }
                        if (b == false)
                            iCouponInternalKey = 0;
                    }
                }
            }
            catch (System.Exception)
            {
                iCouponInternalKey = 0;
            }
            return iCouponInternalKey;
        }

        /// <summary>
        /// Returns 1, or the service's result, on success and 0 on failure or exception. Only the
        /// service path receives iInvoiceInternalKey.
        /// </summary>
        public int ActivateDynamicCoupon(int iInvoiceInternalKey)
        {
            int i = 0;
            try
            {
                if (_Service == null)
                {
                    // Marks the coupon active and records the client for the row found by item and
                    // key.
                    sSQL = "UPDATE CouponLines set iStatus = 1, iClientId = @iClientId WHERE iItemId = @iItemId and iCouponInternalKey = @iCouponInternalKey";
                    sSQL = sSQL.Replace("@iItemId", iCouponItemId.ToString());
                    sSQL = sSQL.Replace("@iCouponInternalKey", iCouponInternalKey.ToString());
                    sSQL = sSQL.Replace("@iClientId", iClientId.ToString());
                    if (_mdb.ExecuteSQL(sSQL) == true)
                    {
                        i = 1;
                    }
                }
                else
                {
                    i = _Service.ActivateDynamicCoupon(iItemId, iCouponInternalKey, iClientId, iInvoiceInternalKey);
                }
            }
            catch (System.Exception)
            {
                i = 0;
            }
            return i;
        }
        /// <summary>
        /// Reloads the header and extras for iCouponItemId and iCouponInternalKey, which must both
        /// be set beforehand. Returns true only when the header row was found and nothing threw.
        /// The extras are reloaded even when no header row exists.
        /// </summary>
        public bool LoadFromDB()
        {
            bool b = false;
            try
            {
                sSQL = _mdb.SQLQuery("Misc");
                DataRow dr;
                // The "Misc" query text holds several statements separated by '~', and entries 9
                // and 10 are used for the header and its extras. If fewer entries exist, the index
                // throws and the method returns false.
                string[] sSQLs = sSQL.Split(Convert.ToChar("~"));
                sSQL = sSQLs[9];
                sSQL = sSQL.Replace("@iItemId", iCouponItemId.ToString());
                sSQL = sSQL.Replace("@iCouponInternalKey", iCouponInternalKey.ToString());
                DataSet ds = _mdb.ds(sSQL);
                if ((ds.Tables.Count > 0) && (ds.Tables[0].Rows.Count > 0))
                {
                    dr = ds.Tables[0].Rows[0];
                    iSeriesId = Convert.ToInt16(dr["iSeriesId"]);
                    iCouponId = Convert.ToInt16(dr["iCouponId"]);
                    sCouponNo = dr["sCouponNo"].ToString();
                    // A null client column makes the conversion throw. The empty catch keeps the
                    // previous value instead of failing the whole load.
                    try
                    {
                        iClientId = Convert.ToInt32(dr["iClientId"]);
                    }
                    catch
                    {
                    }
                    try
                    {
                        iGuestClientId = Convert.ToInt32(dr["iGuestClientId"]);
                    }
                    catch
                    {
                    }
                    cValue = Convert.ToDecimal(dr["cValue"]);
                    dtValidEnd = Convert.ToDateTime(dr["dtValidEnd"]);
                    dtCreated = Convert.ToDateTime(dr["dtCreated"]);
                    iCreatedBy = Convert.ToInt32(dr["iCreatedBy"]);
                    // Any nonzero iStatus loads as true.
                    bStatus = Convert.ToBoolean(dr["iStatus"]);
                    b = true;
                }
                sSQL = sSQLs[10];
                sSQL = sSQL.Replace("@iItemId", iCouponItemId.ToString());
                sSQL = sSQL.Replace("@iCouponInternalKey", iCouponInternalKey.ToString());
                ds = _mdb.ds(sSQL);
                // Clearing first means a second load replaces the extras instead of appending
                // duplicates.
                lstCouponExtras.Clear();
                for (int i = 0; ((ds.Tables.Count > 0) && (i < ds.Tables[0].Rows.Count)); i++)
                {
                    dr = ds.Tables[0].Rows[i];
                    CDynamicCouponExtra _DynamicCouponExtra = new CDynamicCouponExtra();
                    _DynamicCouponExtra.iExtraItemId = Convert.ToInt16(dr["iExtraItemId"]);
                    _DynamicCouponExtra.iExtraId = Convert.ToInt16(dr["iExtraId"]);
                    _DynamicCouponExtra.iIndex = Convert.ToInt16(dr["iIndex"]);
                    _DynamicCouponExtra.iQty = Convert.ToInt16(dr["iQty"]);
                    // Null package flags leave the extra's default of false.
                    if (!dr.IsNull("bIsPackageHeader")) _DynamicCouponExtra.bIsPackageHeader = Convert.ToBoolean(dr["bIsPackageHeader"]);
                    if (!dr.IsNull("bPackageWithLina")) _DynamicCouponExtra.bPackageWithLina = Convert.ToBoolean(dr["bPackageWithLina"]);
                    if (!dr.IsNull("bIsPackageLine")) _DynamicCouponExtra.bIsPackageLine = Convert.ToBoolean(dr["bIsPackageLine"]);
                    lstCouponExtras.Add(_DynamicCouponExtra);
                }
            }
            catch
            {
                // Any exception gives false, even one raised while reading extras after the header
                // loaded.
                b = false;
            }
            return b;
        }
        /// <summary>
        /// Returns the coupon as an XML string, with the item's reservation-form XML placed first
        /// inside root. It expects the coupon fields to be loaded already and _Token to resolve the
        /// coupon item.
        /// </summary>
        public string sXML(CInfoToken _Token)
        {
            string sSQL, sVal = "";
            XmlDocument xmlDoc = new XmlDocument();
            XmlDeclaration xmldecl;
            xmldecl = xmlDoc.CreateXmlDeclaration("1.0", "utf-8", null);
            XmlElement root, child, child1;
            XmlText text;
            root = xmlDoc.CreateElement("root");
            xmlDoc.InsertBefore(xmldecl, xmlDoc.DocumentElement);
            xmlDoc.AppendChild(root);
            short iLang = 0;
            // The language comes from the guest client's record, and without a guest, language 0
            // is used. A guest with no client row makes Rows[0] throw, and sXML fails.
            if (iGuestClientId > 0)
            {
                iLang = Convert.ToInt16(_mdb.dsClientDetails(iCouponItemId, iGuestClientId).Tables[0].Rows[0]["iLang"]);
            }
            string sResForm = "";
            short iCatId = 0;
            // If the form header cannot be built, sResForm stays empty and nothing is spliced in.
            try
            {
                CItemResFormHeader oResFormHeader = new CItemResFormHeader(new CDBInterface(_mdb));
                oResFormHeader.LoadFromDB(iCouponItemId, iLang, iCatId);
                sResForm = oResFormHeader.sXml();
            }
            catch
            {
            }

            sVal = _mdb.GetParamLong(iCouponItemId, "DynamicCoupons_OpeningLine", (eLang_t)iLang);
            if (sVal == null) sVal = "";
            // Newlines become '~' before splitting, so each line, and each piece around any
            // literal '~', gets its own element. For example, "A\nB" yields two OpeningLine
            // elements, and a missing or empty parameter still yields one empty element.
            sVal = sVal.Replace("\n", "~");
            string[] sVals = sVal.Split(Convert.ToChar("~"));
            for (int i = 0; i < sVals.Length; i++)
            {
                child = xmlDoc.CreateElement("OpeningLine");
                root.AppendChild(child);
                child1 = xmlDoc.CreateElement("sOpeningLine");
                text = xmlDoc.CreateTextNode(sVals[i]);
                child1.AppendChild(text);
                child.AppendChild(child1);
            }

            sVal = _mdb.GetParamLong(iCouponItemId, "DynamicCoupons_BottomLine", (eLang_t)iLang);
            if (sVal == null) sVal = "";
            sVal = sVal.Replace("\n", "~");
            sVals = sVal.Split(Convert.ToChar("~"));
            for (int i = 0; i < sVals.Length; i++)
            {
                child = xmlDoc.CreateElement("BottomLine");
                root.AppendChild(child);
                child1 = xmlDoc.CreateElement("sBottomLine");
                text = xmlDoc.CreateTextNode(sVals[i]);
                child1.AppendChild(text);
                child.AppendChild(child1);
            }

            // The second bottom block reuses the child name sBottomLine.
            sVal = _mdb.GetParamLong(iCouponItemId, "DynamicCoupons_BottomLine2", (eLang_t)iLang);
            if (sVal == null) sVal = "";
            sVal = sVal.Replace("\n", "~");
            sVals = sVal.Split(Convert.ToChar("~"));
            for (int i = 0; i < sVals.Length; i++)
            {
                child = xmlDoc.CreateElement("BottomLine2");
                root.AppendChild(child);
                child1 = xmlDoc.CreateElement("sBottomLine");
                text = xmlDoc.CreateTextNode(sVals[i]);
                child1.AppendChild(text);
                child.AppendChild(child1);
            }


            // Term lines exist only for languages 0 and 1; any other language gets none.
            if (iLang == 0)
            {
                for (int i = 0; i < 10; i++)
                {
                    sVal = _mdb.GetParamLong(iCouponItemId, "DynamicCoupons_sTermLines_" + i.ToString(), (eLang_t)iLang);
                    if ((sVal != null) && (sVal.Length > 0))
                    {
                        // Both br forms become newlines, and doubled newlines are collapsed in a
                        // single pass. So "a\n\n\nb" ends as "a\n\nb", because Replace does not
                        // rescan its own output.
                        sVal = sVal.Replace("<br/>", "\n");
                        sVal = sVal.Replace("<br />", "\n");
                        sVal = sVal.Replace("\n\n", "\n");
                        child = xmlDoc.CreateElement("TermLines");
                        root.AppendChild(child);
                        child1 = xmlDoc.CreateElement("sTermLines");
                        text = xmlDoc.CreateTextNode(sVal);
                        child1.AppendChild(text);
                        child.AppendChild(child1);
                    }
                }
            }
            else if (iLang == 1)
            {
                for (int i = 10; i < 15; i++)
                {
                    child = xmlDoc.CreateElement("TermLines");
                    root.AppendChild(child);
                    sVal = _mdb.GetParamLong(_Token.iItemId, "DynamicCoupons_sTermLines_" + i.ToString(), (eLang_t)iLang);
                    child1 = xmlDoc.CreateElement("sTermLines");
                    text = xmlDoc.CreateTextNode(sVal);
                    child1.AppendChild(text);
                    child.AppendChild(child1);
                }
            }

            CItem oItem = _Token.GetItem(iCouponItemId);
            bool bLogo = false, bLogoCenter = false, bHotelHeader_HideItemName = false;
            bool bLogoRightTextLeft = false;
            string sLogoPath = "";
            ResConfirmationParams _Params = new ResConfirmationParams();
            _Params.Fill(new CDBInterface(_mdb), oItem.iItemId, iCatId);
            sLogoPath = _Params.sLogoPath;
            // A logo counts as present whenever its path is non-empty.
            if (sLogoPath == null) sLogoPath = ""; if (sLogoPath.Length > 0) bLogo = true;
            bLogoCenter = false;
            bHotelHeader_HideItemName = false;
            bLogoRightTextLeft = false;
            // Location "5" hides the item name and "9" puts the logo right with text left. Other
            // values set neither flag, but sLogoLocation is still written out below. bLogoCenter
            // always goes out as 0.
            switch (_Params.sLogoLocation)
            {
                case "5":
                    bHotelHeader_HideItemName = true;
                    break;
                case "9":
                    bLogoRightTextLeft = true;
                    break;
            }
            child = xmlDoc.CreateElement("iLang");
            text = xmlDoc.CreateTextNode(((int)iLang).ToString());
            child.AppendChild(text);
            root.AppendChild(child);
            child = xmlDoc.CreateElement("bItemLogo");
            text = xmlDoc.CreateTextNode(bLogo ? "1" : "0");
            child.AppendChild(text);
            root.AppendChild(child);
            child = xmlDoc.CreateElement("bLogoRightTextLeft");
            text = xmlDoc.CreateTextNode(bLogoRightTextLeft ? "1" : "0");
            child.AppendChild(text);
            root.AppendChild(child);
            child = xmlDoc.CreateElement("bHotelHeader_HideItemName");
            text = xmlDoc.CreateTextNode(bHotelHeader_HideItemName ? "1" : "0");
            child.AppendChild(text);
            root.AppendChild(child);
            child = xmlDoc.CreateElement("sLogoPath");
            text = xmlDoc.CreateTextNode(sLogoPath);
            child.AppendChild(text);
            root.AppendChild(child);
            child = xmlDoc.CreateElement("bLogoCenter");
            text = xmlDoc.CreateTextNode(bLogoCenter ? "1" : "0");
            child.AppendChild(text);
            root.AppendChild(child);
            child = xmlDoc.CreateElement("sLogoLocation");
            text = xmlDoc.CreateTextNode(_Params.sLogoLocation);
            child.AppendChild(text);
            root.AppendChild(child);
            if (bLogo)
            {
                // The width falls back to 100 when the parameter is missing, cannot be converted,
                // or is 0.
                int iLogoWidth = 100;
                try
                {
                    iLogoWidth = Convert.ToInt32(_mdb.GetParam(oItem.iItemId, "iLogoWidth"));
                }
                catch
                {
                }
                if (iLogoWidth == 0)
                    iLogoWidth = 100;
                child = xmlDoc.CreateElement("iLogoWidth");
                text = xmlDoc.CreateTextNode(iLogoWidth.ToString());
                child.AppendChild(text);
                root.AppendChild(child);
            }
            child = xmlDoc.CreateElement("sRptName");
            text = xmlDoc.CreateTextNode("Coupon");
            child.AppendChild(text);
            root.AppendChild(child);

            sSQL = "select sDesc from CouponTypes where iItemId = @iItemId and iCouponId = @iCouponId";
            sSQL = sSQL.Replace("@iItemId", iCouponItemId.ToString());
            sSQL = sSQL.Replace("@iCouponId", iCouponId.ToString());
            sVal = _mdb.ExecuteScaler(sSQL);
            child = xmlDoc.CreateElement("sCoupnDesc");
            text = xmlDoc.CreateTextNode(sVal);
            child.AppendChild(text);
            root.AppendChild(child);
            child = xmlDoc.CreateElement("CouponNo");
            root.AppendChild(child);
            child1 = xmlDoc.CreateElement("iCouponId");
            text = xmlDoc.CreateTextNode(iCouponId.ToString());
            child1.AppendChild(text);
            child.AppendChild(child1);
            child1 = xmlDoc.CreateElement("sCouponNo");
            text = xmlDoc.CreateTextNode(sCouponNo);
            child1.AppendChild(text);
            child.AppendChild(child1);
            child = xmlDoc.CreateElement("bActive");
            text = xmlDoc.CreateTextNode(bStatus ? "1" : "0");
            child.AppendChild(text);
            root.AppendChild(child);
            child = xmlDoc.CreateElement("dtValidEnd");
            // Short date and time strings follow the current culture, so the text depends on the
            // machine's locale.
            text = xmlDoc.CreateTextNode(dtValidEnd.ToShortDateString());
            child.AppendChild(text);
            root.AppendChild(child);

            child = xmlDoc.CreateElement("iGuestClientId");
            text = xmlDoc.CreateTextNode(iGuestClientId.ToString());
            child.AppendChild(text);
            root.AppendChild(child);
            if (iGuestClientId > 0)
            {
                // The guest's name is appended directly to root, not nested inside iGuestClientId;
                // the client's name below is handled the same way.
                child1 = xmlDoc.CreateElement("sGuestClientName");
                text = xmlDoc.CreateTextNode(_mdb.sClientName(iCouponItemId, iGuestClientId));
                child1.AppendChild(text);
                root.AppendChild(child1);
            }

            child = xmlDoc.CreateElement("iClientId");
            text = xmlDoc.CreateTextNode(iClientId.ToString());
            child.AppendChild(text);
            root.AppendChild(child);
            if (iClientId > 0)
            {
                child1 = xmlDoc.CreateElement("sClientName");
                text = xmlDoc.CreateTextNode(_mdb.sClientName(iCouponItemId, iClientId));
                child1.AppendChild(text);
                root.AppendChild(child1);
            }

            child = xmlDoc.CreateElement("sdtCreated");
            text = xmlDoc.CreateTextNode(dtCreated.ToShortDateString() + " " + dtCreated.ToShortTimeString());
            child.AppendChild(text);
            root.AppendChild(child);
            child1 = xmlDoc.CreateElement("sdtNow");
            text = xmlDoc.CreateTextNode(DateTime.Now.ToShortDateString() + " " + DateTime.Now.ToShortTimeString());
            child1.AppendChild(text);
            root.AppendChild(child1);

            child = xmlDoc.CreateElement("iClerkId");
            text = xmlDoc.CreateTextNode(iCreatedBy.ToString());
            child.AppendChild(text);
            root.AppendChild(child);
            if (iCreatedBy > 0)
            {
                // Clerk names come from the Users rows of the token item's iRealParentItemId, not
                // from the coupon item.
                sSQL = "select sFullName from Users where iItemId = @iItemId and iUserId = @iUserId";
                sSQL = sSQL.Replace("@iItemId", _Token.Item.iRealParentItemId.ToString());
                sSQL = sSQL.Replace("@iUserId", iCreatedBy.ToString());
                string sLastName = "";
                try
                {
                    sLastName = _mdb.ExecuteScaler(sSQL);
                }
                catch
                {
                }
                // A null result adds no sClerkName element. A failed query leaves "", which still
                // adds an empty one.
                if (sLastName != null)
                {
                    child = xmlDoc.CreateElement("sClerkName");
                    text = xmlDoc.CreateTextNode(sLastName);
                    child.AppendChild(text);
                    root.AppendChild(child);
                }
            }

            CExtrasList _ExtrasList = null;
            for (int i = 0; i < lstCouponExtras.Count; i++)
            {
                child = xmlDoc.CreateElement("Extra");
                root.AppendChild(child);
                CDynamicCouponExtra _CouponExtra = (CDynamicCouponExtra)lstCouponExtras[i];

                // The extras catalogue is loaded once, from the first extra's iExtraItemId and the
                // token's language. Every later extra is looked up in that same catalogue.
                if (_ExtrasList == null)
                {
                    _ExtrasList = new CExtrasList(new CDBInterface(_mdb));
                    _ExtrasList.LoadFromDB(_CouponExtra.iExtraItemId, _Token.eLang);
                }
                CExtra _Extra = new CExtra(new CDBInterface(_mdb));
                // An extra id missing from the catalogue is written as "unknown" with quantity 0,
                // but its package flags are still written.
                _Extra = _ExtrasList.GetExtraBy_iExtraId(_CouponExtra.iExtraId);
                if (_Extra != null)
                {
                    child1 = xmlDoc.CreateElement("sExtra");
                    text = xmlDoc.CreateTextNode(((BCExtra)_Extra).sDesc);
                    child1.AppendChild(text);
                    child.AppendChild(child1);
                    child1 = xmlDoc.CreateElement("iQty");
                    text = xmlDoc.CreateTextNode(_CouponExtra.iQty.ToString());
                    child1.AppendChild(text);
                    child.AppendChild(child1);
                }
                else
                {
                    child1 = xmlDoc.CreateElement("sExtra");
                    text = xmlDoc.CreateTextNode("unknown");
                    child1.AppendChild(text);
                    child.AppendChild(child1);
                    child1 = xmlDoc.CreateElement("iQty");
                    text = xmlDoc.CreateTextNode("0");
                    child1.AppendChild(text);
                    child.AppendChild(child1);
                }

                child1 = xmlDoc.CreateElement("bIsPackageHeader");
                text = xmlDoc.CreateTextNode(_CouponExtra.bIsPackageHeader ? "1" : "0");
                child1.AppendChild(text);
                child.AppendChild(child1);
                child1 = xmlDoc.CreateElement("bPackageWithLina");
                text = xmlDoc.CreateTextNode(_CouponExtra.bPackageWithLina ? "1" : "0");
                child1.AppendChild(text);
                child.AppendChild(child1);
                child1 = xmlDoc.CreateElement("bIsPackageLine");
                text = xmlDoc.CreateTextNode(_CouponExtra.bIsPackageLine ? "1" : "0");
                child1.AppendChild(text);
                child.AppendChild(child1);
            }

            // By now root always has children, so OuterXml contains a literal <root> tag, and the
            // form XML lands right after it, ahead of every generated element.
            return xmlDoc.OuterXml.Replace("<root>", "<root>" + sResForm);
        }
    }
    /// <summary>
    /// One extra attached to a coupon: which extra, how many, and its package flags. LoadFromDB
    /// fills iIndex, while Ins writes list order instead.
    /// </summary>
    public class CDynamicCouponExtra
    {
        public short iExtraItemId;
        public int iIndex;
        public short iExtraId;
        public int iQty;
        public bool bIsPackageHeader;
        public bool bIsPackageLine;
        public bool bPackageWithLina;

        public CDynamicCouponExtra()
        {

        }
    }
}
