/*
 * Reads, shows, prints and writes tax documents stored in the InvoiceHeader, InvoiceLines and
 * InvoiceTender tables of the station's database. The instance's own fields, inherited from
 * BCInvoice, hold the header. Fill loads them, and DBInsert, DBInsertLine and DBInsertTender write
 * them using iItemId and iResItemId. The lines and tenders therefore need the header fields set
 * first. Show and Print both go through frmDoc, which renders sXml with Invoice.xsl.
 * PosPrinterPrint fills the instance and then prints a short slip.
 */
using System;
using System.Data;
using EZCommon;
using EZdb;
using EZMisc;
using EZMiscForms;
using System.Windows.Forms;

namespace EZResMgr
{
    /// <summary>A tax document of the station's database (InvoiceHeader).</summary>
    public class CInvoice : BCInvoice
    {
        protected CInfoToken _Token;
        protected CMdb _mdb;

        public CInvoice(CInfoToken a_Token, CMdb a_mdb)
        {
            _Token = a_Token;
            _mdb = a_mdb;
        }

        /// <summary>Reads document iInvoiceInternalKey of Invoice's property into Invoice; false where there is none.</summary>
        public bool Fill(int a_iInvoiceInternalKey, ref BCInvoice Invoice)
        {
            // The document is looked up by the property on the Invoice passed in, so that iItemId
            // must be set before the call.
            DataSet ds = _mdb.ds("SELECT * FROM InvoiceHeader WHERE iItemId = " + Invoice.iItemId.ToString() + " AND iInvoiceInternalKey = " + a_iInvoiceInternalKey.ToString());
            if (ds == null || ds.Tables[0].Rows.Count == 0)
                return false;
            DataRow dr = ds.Tables[0].Rows[0];
            Invoice.iInvoiceInternalKey = a_iInvoiceInternalKey;
            Invoice.iInvoiceId = dr.IsNull("iInvoiceId") ? 0 : Convert.ToInt32(dr["iInvoiceId"]);
            Invoice.InvoiceType = dr.IsNull("iInvoiceType") ? eInvoiceType_t.Undefined : (eInvoiceType_t)Convert.ToInt32(dr["iInvoiceType"]);
            // A document with no iResItemId is taken as belonging to the issuing property itself.
            Invoice.iResItemId = dr.IsNull("iResItemId") ? Invoice.iItemId : Convert.ToInt16(dr["iResItemId"]);
            Invoice.iClientId = dr.IsNull("iClientId") ? 0 : Convert.ToInt32(dr["iClientId"]);
            Invoice.iOrderId = dr.IsNull("iOrderId") ? 0 : Convert.ToInt32(dr["iOrderId"]);
            Invoice.cAmount = EZMisc.CMisc.ToDecimal(dr["cAmount"]);
            Invoice.cVat = EZMisc.CMisc.ToDecimal(dr["cVat"]);
            // A missing creation date becomes CMisc.dt20000101() instead of staying null.
            Invoice.dtCreated = dr.IsNull("dtCreated") ? EZMisc.CMisc.dt20000101() : Convert.ToDateTime(dr["dtCreated"]);
            Invoice.sRemark = dr["sRemark"].ToString();
            return true;
        }

        /// <summary>The document as XML (NewDataSet: the header, its lines and its tenders, with the property's name) for the Invoice sheet.</summary>
        public string sXml(CItem Item, int a_iInvoiceInternalKey)
        {
            // The instance's property wins when it is set. Otherwise the Item's invoicing property
            // is used, so sXml works on an instance that was never filled.
            short iKeyItemId = iItemId > 0 ? iItemId : Item.iInvoiceItemId;
            string sKey = " WHERE iItemId = " + iKeyItemId + " AND iInvoiceInternalKey = " + a_iInvoiceInternalKey;
            DataSet ds = new DataSet("NewDataSet");
            string[] asTables = { "InvoiceHeader", "InvoiceLines", "InvoiceTender" };
            foreach (string sTable in asTables)
            {
                // All three tables share the same key. Each one is copied out of its query's
                // DataSet, because a table can belong to only one DataSet.
                DataTable tbl = _mdb.ds("SELECT * FROM " + sTable + sKey).Tables[0].Copy();
                tbl.TableName = sTable;
                ds.Tables.Add(tbl);
            }
            return ds.GetXml().Replace("<NewDataSet>", "<NewDataSet><sItemName>" + System.Security.SecurityElement.Escape(Item.sName ?? "") + "</sItemName>");
        }

        /// <summary>
        /// One form serves both showing and printing, so the screen and the paper come from the
        /// same XML and sheet.
        /// </summary>
        private frmSimpleHtml frmDoc(CItem Item, int a_iInvoiceInternalKey)
        {
            frmSimpleHtml frm = new frmSimpleHtml(_Token);
            frm.sTitle = _mdb.Translate("Invoice", _Token.eLang);
            frm.sXslPath = XslFactory.XmlXslPath(_Token, _mdb, _Token.eLang, "Invoice.xsl");
            frm.sXML = sXml(Item, a_iInvoiceInternalKey);
            frm.LoadHtml(600, 700, _mdb);
            return frm;
        }

        public override void Show(IWin32Window Owner, CItem Item, int a_iInvoiceInternalKey)
        {
            frmSimpleHtml frm = frmDoc(Item, a_iInvoiceInternalKey);
            frm.bIsNotDialog = true;
            frm.Show(Owner);
        }

        /// <summary>
        /// Prints the same rendered form that Show displays.
        /// </summary>
        public override void Print(IWin32Window Owner, CItem Item, int a_iInvoiceInternalKey, bool bSilent)
        {
            frmDoc(Item, a_iInvoiceInternalKey).Print();
        }

        /// <summary>Prints the document on the slip printer: its title and number, its lines and its total.</summary>
        public override bool PosPrinterPrint(CDictionary Dictionary, CItem Item, int a_iInvoiceInternalKey, eLang_t eLang)
        {
            // Passing this through the local lets Fill write straight into this instance's fields.
            BCInvoice oInvoice = this;
            // Fill keys its query on iItemId, so the property must be set before it runs. It falls
            // back to the Item's invoicing property, as sXml does.
            iItemId = iItemId > 0 ? iItemId : Item.iInvoiceItemId;
            if (!Fill(a_iInvoiceInternalKey, ref oInvoice)) return false;
            bool bNoPrint = _mdb.GetParam("bNoPrint") == true.ToString();
            eAlign_t eAlign = eLang == eLang_t._e_ENG ? eAlign_t._e_left : eAlign_t._e_right;
            // Unlike the ticket printer, the real printer is built first and then replaced by the
            // simulator for the demo setup. A null printer name is read as empty here.
            BCMyPosPrinter oPrinter = _Token.PrintSettings.ePosPrinter == ePosPrinter_t._e_OPOS_ONLY
                ? (BCMyPosPrinter)new CMyPosPrinter(eAlign)
                : new CEPosPrinter(eAlign, _Token.PrintSettings.iCharsPerLine, bNoPrint);
            if ((_Token.PrintSettings.sPosPrinterName ?? "").ToLower() == "demo" && _Token.PrintSettings.ePosPrinter != ePosPrinter_t._e_EPSON_ONLY)
                oPrinter = new CMyPosPrinterSimulator(eAlign, _Token, _mdb);   // the demo printer, as CProcs takes it
            try
            {
                int iCharsPerLine = _Token.PrintSettings.ePosPrinter == ePosPrinter_t._e_OPOS_ONLY ? _Token.PrintSettings.iCharSet_OposOnly : _Token.PrintSettings.iPageWidth_EposOnly;
                if (!oPrinter.Claim(_Token.PrintSettings.sPosPrinterName, iCharsPerLine, 0))
                    return false;
                oPrinter.PrintLine_BoldDoubleSize(Item.sName);
                oPrinter.PrintLine_Simple(_mdb.Translate("Invoice", eLang) + " " + iInvoiceId.ToString() + " " + dtCreated.ToString("dd/MM/yyyy HH:mm"));
                // The lines are read with the same property and key that Fill used.
                DataSet ds = _mdb.ds("SELECT sDesc, iQty, cAmount FROM InvoiceLines WHERE iItemId = " + iItemId + " AND iInvoiceInternalKey = " + a_iInvoiceInternalKey);
                foreach (DataRow dr in ds.Tables[0].Rows)
                    oPrinter.PrintLine_Simple(dr["sDesc"].ToString() + " " + dr["iQty"].ToString() + " " + EZMisc.CMisc.ToDecimal(dr["cAmount"]).ToString("N2"));
                // The total adds the VAT to the amount, with two decimals. For example, cAmount
                // 100 and cVat 17 print as 117.00, with the decimal mark of the current culture.
                oPrinter.PrintLine_BoldDoubleSize(_mdb.Translate("Total", eLang) + " " + (cAmount + cVat).ToString("N2"));
                oPrinter.FeedLines(3);
                oPrinter.CutPaper(eCutPaper_t.CUT_NO_FEED);
                return true;
            }
            catch (Exception ex)
            {
                CLogger.LogErr("CInvoice.PosPrinterPrint", ex);
                return false;
            }
            finally
            {
                oPrinter.Release();
            }
        }

        public override DataSet DBInsert(CItem Item)
        {
            // The header's own fields are sent as parameters, and @dtCreated also fills dtDate.
            // cTotal is the amount plus the VAT.
            EzSqlParam[] aParams = new EzSqlParam[] {
                new EzSqlParam(SqlDbType.SmallInt, iItemId, "@iItemId"), new EzSqlParam(SqlDbType.Int, iInvoiceId, "@iInvoiceId"),
                new EzSqlParam(SqlDbType.SmallInt, (short)InvoiceType, "@iInvoiceType"), new EzSqlParam(SqlDbType.SmallInt, iResItemId, "@iResItemId"),
                new EzSqlParam(SqlDbType.Int, iClientId, "@iClientId"), new EzSqlParam(SqlDbType.Int, iOrderId, "@iOrderId"),
                new EzSqlParam(SqlDbType.Money, cAmount, "@cAmount"), new EzSqlParam(SqlDbType.Money, cVat, "@cVat"),
                new EzSqlParam(SqlDbType.DateTime, dtCreated, "@dtCreated"), new EzSqlParam(SqlDbType.NText, sRemark, "@sRemark"), new EzSqlParam(SqlDbType.Money, cAmount + cVat, "@cTotal") };
            // cVatPercent is written into the SQL text as an invariant-culture number, so the
            // decimal mark is always a dot. For example, cAmount 200 and cVat 34 give 34 * 100 /
            // 200 = 17. An amount of 0 writes 0, which avoids dividing by zero.
            if (!_mdb.ExecuteNonQuery("INSERT INTO InvoiceHeader (iItemId, iInvoiceId, iInvoiceType, iResItemId, iClientId, iOrderId, cAmount, cVat, dtCreated, sRemark, dtDate, cTotal, cVatPercent) " +
                "VALUES (@iItemId, @iInvoiceId, @iInvoiceType, @iResItemId, @iClientId, @iOrderId, @cAmount, @cVat, @dtCreated, @sRemark, @dtCreated, @cTotal, " +
                (cAmount == 0 ? "0" : Math.Round(cVat * 100 / cAmount, 2).ToString(System.Globalization.CultureInfo.InvariantCulture)) + ")", aParams))
                return null;
            // Returns null when the insert fails. Otherwise it returns one row holding the largest
            // iInvoiceInternalKey of the property.
            return _mdb.ds("SELECT max(iInvoiceInternalKey) AS iInvoiceInternalKey FROM InvoiceHeader WHERE iItemId = " + iItemId.ToString());
        }

        /// <summary>Writes line iIndex of document iInvoiceInternalKey (cPrice with its VAT cVat; iRefType 1 a room line iRefId, 2 an extra iItemInternalKey).</summary>
        public virtual bool DBInsertLine(int a_iInvoiceInternalKey, short iIndex, string sDesc, short iQty, decimal cPrice, decimal cLineVat, short iRefType, int iRefId, int iItemInternalKey)
        {
            // cPrice goes into both cPrice and cAmount, and iItemInternalKey into both
            // iItemInternalKey and iExtraId. The unit price is cPrice / iQty: for example, a line
            // of 90 with quantity 3 stores 30. iItemId and iResItemId come from the header fields
            // of this instance.
            return _mdb.ExecuteNonQuery("INSERT INTO InvoiceLines (iItemId, iInvoiceInternalKey, iIndex, iResItemId, sDesc, iQty, cUnitPrice, cPrice, cAmount, cVat, iRefType, iRefId, iItemInternalKey, iExtraId) " +
                "VALUES (@iItemId, @iKey, @iIndex, @iResItemId, @sDesc, @iQty, @cUnitPrice, @cPrice, @cPrice, @cVat, @iRefType, @iRefId, @iItemInternalKey, @iItemInternalKey)",
                new EzSqlParam(SqlDbType.SmallInt, iItemId, "@iItemId"), new EzSqlParam(SqlDbType.Int, a_iInvoiceInternalKey, "@iKey"), new EzSqlParam(SqlDbType.SmallInt, iIndex, "@iIndex"),
                new EzSqlParam(SqlDbType.SmallInt, iResItemId, "@iResItemId"), new EzSqlParam(SqlDbType.NVarChar, sDesc, "@sDesc"), new EzSqlParam(SqlDbType.SmallInt, iQty, "@iQty"),
                new EzSqlParam(SqlDbType.Money, cPrice, "@cPrice"), new EzSqlParam(SqlDbType.Money, cPrice / iQty, "@cUnitPrice"), new EzSqlParam(SqlDbType.Money, cLineVat, "@cVat"), new EzSqlParam(SqlDbType.SmallInt, iRefType, "@iRefType"),
                new EzSqlParam(SqlDbType.Int, iRefId, "@iRefId"), new EzSqlParam(SqlDbType.Int, iItemInternalKey, "@iItemInternalKey"));
        }

        /// <summary>Writes payment iIndex of document iInvoiceInternalKey (iTenderId an eTenderType_t).</summary>
        public virtual bool DBInsertTender(int a_iInvoiceInternalKey, short iIndex, short iTenderId, decimal cPaid, string sDetails)
        {
            // Every tender is written with currency 1 and exchange rate 1. The property comes from
            // this instance's iItemId.
            return _mdb.ExecuteNonQuery("INSERT INTO InvoiceTender (iItemId, iInvoiceInternalKey, iIndex, iTenderId, cAmount, sDetails, iCurrency, cExchangeRate) VALUES (@iItemId, @iKey, @iIndex, @iTenderId, @cAmount, @sDetails, 1, 1)",
                new EzSqlParam(SqlDbType.SmallInt, iItemId, "@iItemId"), new EzSqlParam(SqlDbType.Int, a_iInvoiceInternalKey, "@iKey"), new EzSqlParam(SqlDbType.SmallInt, iIndex, "@iIndex"),
                new EzSqlParam(SqlDbType.SmallInt, iTenderId, "@iTenderId"), new EzSqlParam(SqlDbType.Money, cPaid, "@cAmount"), new EzSqlParam(SqlDbType.NVarChar, sDetails, "@sDetails"));
        }
    }
}
