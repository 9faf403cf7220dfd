/*
 * Exports a period's documents, client balances and inventory movements into a text file of
 * fixed-width coded records, then writes a companion INI file with per-code counts. MakeFiles runs
 * one '~'-separated SQL script. It loads headers, item lines and tender lines into a keyed
 * dictionary and writes A100, the document records, B110 and M100 records and a Z900 trailer, then
 * calls CreateINI. The five record counters are instance state shared by MakeFiles, CreateINI and
 * xmlSuccessTotal, so the summary must be built after MakeFiles. CreateDir supplies the output
 * folder, and FillClientDetails fills client fields through a per-instance client cache.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Text;

using System.Windows.Forms;
using EZBrain;
using EZdb;
using MidaLia.MyClasses;
using EZMisc;
using EZCommon;
using EZMiscForms;
using EZResMgr;
using System.Drawing.Printing;

namespace MidaLia
{
    class COpenFrmt
    {
        // member datum
        CSettings _Settings;
        /// <summary>
        /// _Token and _Mdb are taken from _Settings in the constructor, so _Token is the same
        /// object the queries reach through _Settings.Token.
        /// </summary>
        CInfoToken _Token;
        CMdb _Mdb;

        /// <summary>
        /// Seller and export details from the constructor, copied into the A100/Z900 records, the
        /// INI line and the summary XML.
        /// </summary>
        string _sBusinessName, _sHPNumber, _sDriveLetter, _sSoftwareName, _sTikNikuyNumber, _sHPCompanyNumber;
        string _sArrdessStreet, _sAddressAptNo, _sCity, _sZipCode, _sRishumTochnaNumber, _sMidaLiaHPNumber;

        /// <summary>
        /// Set by MakeFiles and read by xmlSuccessTotal for the summary dates; they hold default
        /// values until MakeFiles runs.
        /// </summary>
        System.DateTime _dtStart, _dtEnd;
        /// <summary>
        /// Per-record-code counts. Only the constructor zeroes them, so a second MakeFiles call on
        /// the same instance adds to the first run's totals, and the Z900 and INI counts grow with
        /// them.
        /// </summary>
        int _iCounter_C100, _iCounter_D110, _iCounter_D120, _iCounter_B110, _iCounter_M100;

        /// <summary>
        /// Client cache shared by both FillClientDetails overloads: a CClientLight is created once
        /// per client id and reused for every later header or account of that client.
        /// </summary>
        Dictionary<int , CClientLight> _lstClients = new Dictionary<int,CClientLight> (); //(key= clientId , Clients  in system)

        //c'tor
        public COpenFrmt(CSettings a_Settings, string a_sBusinessName, string a_sHPNumber, string a_sTikNikuyNumber,
            string a_sHPCompanyNumber, string a_sDriveLetter, string a_sArrdessStreet, string a_sAddressAptNo,
            string a_sCity, string a_sZipCode, string a_sRishumTochnaNumber, string a_sMidaLiaHPNumber  )
        {
            _Settings = a_Settings;
            _Token = _Settings.Token;
            _Mdb = _Settings.mdb;
            _sBusinessName = a_sBusinessName;
            _sHPNumber = a_sHPNumber;
            _sTikNikuyNumber = a_sTikNikuyNumber;
            _sHPCompanyNumber = a_sHPCompanyNumber;
            _sDriveLetter = a_sDriveLetter;
            _sArrdessStreet = a_sArrdessStreet;
            _sAddressAptNo = a_sAddressAptNo;
            _sCity = a_sCity;
            _sZipCode = a_sZipCode;
            _sRishumTochnaNumber = a_sRishumTochnaNumber;
            _sMidaLiaHPNumber = a_sMidaLiaHPNumber;
            _sSoftwareName = "MidaLia";
            _iCounter_C100 = 0;
            _iCounter_D110 = 0;
            _iCounter_D120 = _iCounter_B110 = _iCounter_M100 = 0;
        }



        /// <summary>
        /// Sets client fields on a document header. Invoice type -2 gets the name "deposit" and
        /// client id 0 gets a fixed placeholder name. Both return before any client lookup, so
        /// phone, address and id stay as they were.
        /// </summary>
        void FillClientDetails(CTaxDocHeader H)
        {

            int iClientId = 0;
            if (H.iInvoiceType == -2) //deposit
            {
                H.sClientName = "deposit";
                return;
            }

            iClientId = H.iClientId;
            if (iClientId == 0)
            {
                H.sClientName = "לקוח מזדמן";
                return;
            }

            CClientLight C;
            if (_lstClients.ContainsKey(iClientId))
            {
                C = _lstClients[iClientId];
            }
            else
            {
                // On a cache miss a new CClientLight is built with the parent item id and a fresh
                // CDBInterface, given the id and stored, so later headers of the same client reuse
                // it.
                C = new CClientLight(_Token.iParentItemId, new CDBInterface(_Mdb));
                C.iClientId = iClientId;
                _lstClients.Add(iClientId, C);
            }
            // Newlines are stripped because each record is written with one WriteLine call, and an
            // embedded newline would split the record across two lines.
            H.sClientName = C.sFullName.Replace("\n", "");
            H.sClientTel1 = C.sTel1.Replace("\n", "");
            H.sClientAddress = C.sAddress.Replace("\n", "");
            H.sId = C.sID.Replace("\n", "");

            // The no-VAT flag is copied from the client only for reservation headers; other
            // headers keep the value they were filled with.
            if (H.bIsReservation)
            {
                H.bClientNoVat = C.bClientNoVat;
            }

        }//private void FillClientDetails(CTaxDocHeader H)

        /// <summary>
        /// Same cached lookup for a client-account record, without the deposit case or the VAT
        /// flag; client id 0 gets only the placeholder name.
        /// </summary>
        void FillClientDetails(CTaxClientAccount H)
        {

            int iClientId = 0;


            iClientId = H.iClientId;
            if (iClientId == 0)
            {
                H.sClientName = "לקוח מזדמן";
                return;
            }

            CClientLight C;
            if (_lstClients.ContainsKey(iClientId))
            {
                C = _lstClients[iClientId];
            }
            else
            {
                C = new CClientLight(_Token.iParentItemId, new CDBInterface(_Mdb));
                C.iClientId = iClientId;
                _lstClients.Add(iClientId, C);
            }
            H.sClientName = C.sFullName.Replace("\n", "");
            H.sClientTel1 = C.sTel1.Replace("\n", "");
            H.sClientAddress = C.sAddress.Replace("\n", "");

            H.sId = C.sID.Replace("\n", "");
            
        }//private void FillClientDetails(CTaxClientAccount H)

        /// <summary>
        /// Writes BKMVDATA.txt into sPath, then INI.txt. Returns false if the data-file step
        /// throws, after logging with the query text, or if CreateINI fails. The data file is
        /// opened in append mode, so rerunning into the same folder adds a second set of records
        /// after the first. dtNow only reaches CreateINI as the process time.
        /// </summary>
        public bool MakeFiles(short iHPIndex, System.DateTime dtNow, string sPath, System.DateTime dtStart, System.DateTime dtEnd)
        {
            _dtStart = dtStart;
            _dtEnd = dtEnd;
            string sLine;
            int iLineCounter = 0;
            DataSet dsTmp;
            DataRow dr;
            string sFileId = "";

            // Every header kind shares this dictionary, keyed by sKey. Line queries rebuild the
            // key as itemId~type~internalKey, so item 3, type 1, key 250 gives "3~1~250". Lines
            // with no matching header are dropped, and adding a header whose key is already
            // present throws, which fails the whole run.
            Dictionary<string, CTaxDocHeader> lstDocuments = new Dictionary<string, CTaxDocHeader>(); //(key=itemId+invType+invKey,H)
            Dictionary<string, CInventoryLine> lstInventory = new Dictionary<string, CInventoryLine>();
            // Placeholder instances; each loop below replaces them with a new object per row.
            CTaxInvoiceHeader iH = new CTaxInvoiceHeader(_sHPNumber);
            CTaxInvoiceLine iL = new CTaxInvoiceLine();
            CTaxTenderLine iTL = new CTaxTenderLine();

            CTaxClientAccount cH = new CTaxClientAccount(_sHPNumber);
            CTaxDepositHeader D = new CTaxDepositHeader(_sHPNumber);
            CTaxTenderLine DL = new CTaxTenderLine();

            CTaxInvoiceHeader AdHoc  = new CTaxInvoiceHeader(_sHPNumber);

            CInventoryLine mL = new CInventoryLine();

            //Opening
            string sSQL = _Mdb.SQLQuery("OpenFrmt");
            // Placeholders are replaced by plain text substitution, so the values enter the SQL as
            // literals.
            sSQL = sSQL.Replace("@iItemId", _Settings.Token.iItemId.ToString());
            sSQL = sSQL.Replace("@iInvoiceItemId", _Settings.Token.iInvoiceItemId.ToString());
            sSQL = sSQL.Replace("@iParentItemId", _Settings.Token.iParentItemId.ToString());
            sSQL = sSQL.Replace("@dtStart", dtStart.ToString("yyyy-MM-dd"));
            // The end bound passed to the script is the day after dtEnd, in the same yyyy-MM-dd
            // form as the start.
            sSQL = sSQL.Replace("@dtEnd", _dtEnd.AddDays(1).ToString("yyyy-MM-dd"));
            sSQL = sSQL.Replace("@iHPIndex", iHPIndex.ToString());


            // The script must hold at least ten '~'-separated queries, used by index. 0-2 are
            // invoice headers, lines and tenders; 3-4 client-account headers and lines; 5 extra
            // lines; 6 balances; 7 client accounts; 8-9 deposit headers and tenders. Fewer parts
            // throw inside the try and the run returns false.
            string[] aQ = sSQL.Split(System.Convert.ToChar("~"));


            bool bRes = true;

            try
            {
                // ISO-8859-8-I is a Hebrew code page; characters it lacks are replaced by the
                // encoder's fallback.
                using (StreamWriter sw = new StreamWriter(sPath + "\\BKMVDATA.txt", true, Encoding.GetEncoding("ISO-8859-8-I")))
                {
                    // One file id is drawn per run and reused in A100, Z900 and the INI line, so
                    // the three match.
                    sFileId = FileId();


                    sLine = OpeningRec(++iLineCounter, _sHPNumber, sFileId);
                    sw.WriteLine(sLine);




                    // Inventory is loaded before any document because lstInventory is passed to
                    // every D110 Format call; iStock takes the item's baseline stock.
                    CRptInventory inv = new CRptInventory(_Mdb, _Settings.Token);
                    inv.Fill(_Token.iItemId , dtStart, dtEnd);
                    foreach (KeyValuePair<string, CInventoryItem> kvp in inv.lstItems)
                    {
                        CInventoryItem item = kvp.Value;

                        mL = new CInventoryLine();
                        mL.iItemId = item.iItemId;
                        mL.iExtraId = item.iExtraId;
                        mL.sDesc = item.sDesc ;
                        mL.sBarcode = item.sBarcode ;
                        mL.cUnitCost = item.cUnitCost ;
                        mL.iStock = item.iBaseLineStock; 
                        mL.iInventoryIn = item.iInventoryIn ;
                        mL.iInventoryOut = item.iInventoryOut ;
                        // A duplicate sKey throws here and fails the run.
                        lstInventory.Add(mL.sKey, mL);
                    }


                    //header rec
                    sSQL = aQ[0];
                    dsTmp = _Mdb.ds(sSQL);
                    for (int i = 0; i < dsTmp.Tables[0].Rows.Count; i++)
                    {
                        dr = dsTmp.Tables[0].Rows[i];
                        iH = new CTaxInvoiceHeader(_sHPNumber);
                        iH.Fill(dr);
                        FillClientDetails(iH);
                        lstDocuments.Add(iH.sKey, iH);
                    }//for

                    //lines rec
                    sSQL = aQ[1];
                    DataView dv11 = _Mdb.ds(sSQL).Tables[0].DefaultView;
                    for (int i = 0; i < dv11.Count; i++)
                    {
                        iL = new CTaxInvoiceLine();
                        Int16 iItemId = System.Convert.ToInt16(dv11[i]["iItemId"]);
                        Int16 iInvoiceType = System.Convert.ToInt16(dv11[i]["iInvoiceType"]);
                        int iInvoiceInternalKey = System.Convert.ToInt32(dv11[i]["iInvoiceInternalKey"]);
                        string sLKey = iItemId.ToString() + "~" + iInvoiceType.ToString() + "~" + iInvoiceInternalKey.ToString();
                        if (lstDocuments.ContainsKey(sLKey))
                        {
                            iH = (CTaxInvoiceHeader )lstDocuments[sLKey];
                            // Line amounts are filled using the owning header's VAT percent,
                            // price-without-VAT flag and document type, so headers must be loaded
                            // before their lines.
                            iL.Fill(dv11[i], iH.cVatPercent , iH.bPriceWithNoVat , iH.iInvoiceType );
                            iH.lstLine.Add(iL);
                        }//if (lstHeader.ContainsKey(sKey))
                    }//for

                    //tender lines rec
                    sSQL = aQ[2];
                    DataView dv22 = _Mdb.ds(sSQL).Tables[0].DefaultView ;
                    for (int i = 0; i < dv22.Count; i++)
                    {
                        iTL = new CTaxTenderLine();
                        Int16 iItemId = System.Convert.ToInt16(dv22[i]["iItemId"]);
                        Int16 iInvoiceType = System.Convert.ToInt16(dv22[i]["iInvoiceType"]);
                        int iInvoiceInternalKey = System.Convert.ToInt32(dv22[i]["iInvoiceInternalKey"]);
                        string sLKey = iItemId.ToString() + "~" + iInvoiceType.ToString() + "~" + iInvoiceInternalKey.ToString();
                        if (lstDocuments.ContainsKey(sLKey))
                        {
                            iH = (CTaxInvoiceHeader)lstDocuments[sLKey];
                            // Tender lines attach to invoice-style headers and are filled with
                            // only the header's VAT percent.
                            iTL.Fill(dv22[i], iH.cVatPercent);
                            iH.lstTenderLine.Add(iTL);
                        }//if (lstHeader.ContainsKey(sKey))
                    }//for

                    //client accounts header rec
                    sSQL = aQ[3];
                    dsTmp = _Mdb.ds(sSQL);
                    for (int i = 0; i < dsTmp.Tables[0].Rows.Count; i++)
                    {
                        dr = dsTmp.Tables[0].Rows[i];
                        // Client-account headers are read as invoice headers into the same
                        // lstDocuments, so a document returned by both query 0 and query 3 throws
                        // on the duplicate key.
                        iH = new CTaxInvoiceHeader(_sHPNumber);
                        iH.Fill(dr);
                        FillClientDetails(iH);
                        lstDocuments.Add(iH.sKey, iH);
                    }//for

                    //client accounts header lines rec
                    sSQL = aQ[4];
                    dv11 = _Mdb.ds(sSQL).Tables[0].DefaultView;
                    for (int i = 0; i < dv11.Count; i++)
                    {
                        iL = new CTaxInvoiceLine();
                        Int16 iItemId = System.Convert.ToInt16(dv11[i]["iItemId"]);
                        Int16 iInvoiceType = System.Convert.ToInt16(dv11[i]["iInvoiceType"]);
                        int iInvoiceInternalKey = System.Convert.ToInt32(dv11[i]["iInvoiceInternalKey"]);
                        string sLKey = iItemId.ToString() + "~" + iInvoiceType.ToString() + "~" + iInvoiceInternalKey.ToString();
                        if (lstDocuments.ContainsKey(sLKey))
                        {
                            iH = (CTaxInvoiceHeader)lstDocuments[sLKey];
                            iL.Fill(dv11[i], iH.cVatPercent, iH.bPriceWithNoVat, iH.iInvoiceType );
                            iH.lstLine.Add(iL);
                        }//if (lstHeader.ContainsKey(sKey))
                    }//for

                    //AdHoc header lines rec
                    sSQL = aQ[5];
                    // Query 5 has no header query of its own; its lines attach only to headers
                    // already loaded by queries 0 or 3.
                    dv11 = _Mdb.ds(sSQL).Tables[0].DefaultView;
                    for (int i = 0; i < dv11.Count; i++)
                    {
                        iL = new CTaxInvoiceLine();
                        Int16 iItemId = System.Convert.ToInt16(dv11[i]["iItemId"]);
                        Int16 iInvoiceType = System.Convert.ToInt16(dv11[i]["iInvoiceType"]);
                        int iInvoiceInternalKey = System.Convert.ToInt32(dv11[i]["iInvoiceInternalKey"]);
                        string sLKey = iItemId.ToString() + "~" + iInvoiceType.ToString() + "~" + iInvoiceInternalKey.ToString();
                        if (lstDocuments.ContainsKey(sLKey))
                        {
                            iH = (CTaxInvoiceHeader)lstDocuments[sLKey];
                            iL.Fill(dv11[i], iH.cVatPercent, iH.bPriceWithNoVat, iH.iInvoiceType);
                            iH.lstLine.Add(iL);
                        }//if (lstHeader.ContainsKey(sKey))
                    }//for

                    //deposit header rec
                    sSQL = aQ[8];
                    dsTmp = _Mdb.ds(sSQL);
                    for (int i = 0; i < dsTmp.Tables[0].Rows.Count; i++)
                    {
                        dr = dsTmp.Tables[0].Rows[i];
                        D = new CTaxDepositHeader(_sHPNumber);
                        D.Fill(dr);
                        // Deposit headers skip FillClientDetails and get the fixed name directly.
                        D.sClientName = "deposit";
                        lstDocuments.Add(D.sKey, D);
                    }//for

                    //deposit tender lines rec
                    sSQL = aQ[9];
                    DataView dv10 = _Mdb.ds(sSQL).Tables[0].DefaultView;
                    for (int i = 0; i < dv10.Count; i++)
                    {
                        DL = new CTaxTenderLine();
                        Int16 iItemId = System.Convert.ToInt16(dv10[i]["iItemId"]);
                        Int16 iInvoiceType = System.Convert.ToInt16(dv10[i]["iInvoiceType"]);
                        int iInvoiceInternalKey = System.Convert.ToInt32(dv10[i]["iInvoiceInternalKey"]);
                        string sLKey = iItemId.ToString() + "~" + iInvoiceType.ToString() + "~" + iInvoiceInternalKey.ToString();
                        if (lstDocuments.ContainsKey(sLKey))
                        {
                            D = (CTaxDepositHeader )lstDocuments[sLKey];
                            // Deposit tender lines are matched by the same key form; the cast
                            // expects the key to hold a CTaxDepositHeader.
                            DL.Fill(dv10[i], D.cVatPercent);
                            D.lstTenderLine.Add(DL);
                        }//if (lstHeader.ContainsKey(sKey))
                    }//for



                    try
                    {
                        foreach (KeyValuePair<string, CTaxDocHeader> kvp in lstDocuments)
                        {
                            CTaxDocHeader H = kvp.Value;
                            // Headers with neither item lines nor tender lines produce no records,
                            // so C100 counts only documents with content.
                            if (H.lstLine.Count > 0 || H.lstTenderLine.Count > 0)
                            {
                                sLine = H.Format(++iLineCounter, _Settings.Token);
                                sw.WriteLine(sLine);
                                _iCounter_C100++;

                                // D110 line numbers restart at 1 for each document (j + 1), while
                                // the file line counter keeps rising.
                                for (int j = 0; j < H.lstLine.Count; j++)
                                {
                                    iL = H.lstLine[j];
                                    sLine = iL.Format(_Settings.Token, ++iLineCounter, j + 1, _sHPNumber, H.iInvoiceId, H.iInvoiceType, Math.Round(H.cVatPercent , 2), lstInventory );
                                    sw.WriteLine(sLine);
                                    _iCounter_D110++;
                                }

                                // A type-3 document with tenders gets two C100 records: first as
                                // itself with its lines, then as type 1 with the forced flag. The
                                // header keeps type 1 afterwards, so its D120 records carry type
                                // 1. For example, one type-3 document with two lines and one
                                // tender writes C100, D110, D110, C100, D120.
                                if ( (H.iInvoiceType == 3) && (H.lstTenderLine.Count > 0) )
                                {
                                    H.iInvoiceType = 1 ;
                                    bool bForceInvoiceType = true ;
                                    sLine = H.Format(++iLineCounter, _Settings.Token, bForceInvoiceType);
                                    sw.WriteLine(sLine);
                                    _iCounter_C100++;
                                }

                                for (int j = 0; j < H.lstTenderLine.Count; j++)
                                {
                                    iTL = H.lstTenderLine[j];
                                    sLine = iTL.Format(++iLineCounter, j + 1, _sHPNumber, H.iInvoiceId, H.iInvoiceType, Math.Round(H.cVatPercent , 2) );
                                    sw.WriteLine(sLine);
                                    _iCounter_D120++;
                                }
                            }
                        }//foreach 
                    }//try
                    catch (Exception) { throw; }


                    // Keyed by client id; a second account row for the same client throws and
                    // fails the run.
                    Dictionary<int, CTaxClientAccount> lstClientAcounts = new Dictionary<int,CTaxClientAccount>(); //(client , cH)
                    //B clients accounts
                    sSQL = aQ[7]; 
                    dsTmp = _Mdb.ds(sSQL);
                    for (int i = 0; i < dsTmp.Tables[0].Rows.Count; i++)
                    {
                        dr = dsTmp.Tables[0].Rows[i];
                        cH = new CTaxClientAccount(_sHPNumber);
                        cH.Fill(dr);
                        // Balance starts at zero and is overwritten only by query 6 rows; clients
                        // absent there keep zero.
                        cH.cBalance = 0;
                        FillClientDetails(cH);
                        lstClientAcounts.Add(cH.iClientId, cH);
                    }//for

                    dsTmp = _Mdb.ds(aQ[6]); //balance update
                    for (int i = 0; i < dsTmp.Tables[0].Rows.Count; i++)
                    {
                        dr = dsTmp.Tables[0].Rows[i];

                        int iClientId = 0;
                        iClientId = System.Convert.ToInt32 (dr["iClientId"]);

                        decimal cIHInvoices; 
                        cIHInvoices = 0;
                        // A missing column, null or non-numeric cIHInvoices is swallowed and
                        // treated as zero.
                        try
                        {
                            cIHInvoices = System.Convert.ToDecimal(dr["cIHInvoices"]);
                        }
                        catch
                        {
                        }

                        // Balance rows for clients without an account row from query 7 are
                        // ignored; a later row for the same client overwrites an earlier one.
                        if (lstClientAcounts.ContainsKey(iClientId))
                        {
                            cH = lstClientAcounts[iClientId];
                            cH.cBalance = cIHInvoices ;
                        }
                    }//for

                    // One B110 record per account row, whatever its balance.
                    foreach (KeyValuePair<int, CTaxClientAccount> kvp in lstClientAcounts)
                    {
                        cH = kvp.Value;
                        sLine = cH.Format(++iLineCounter, _Settings.Token);
                        sw.WriteLine(sLine);
                        _iCounter_B110++;
                    }//foreach 



                    foreach (KeyValuePair<string, CInventoryLine> kvp in lstInventory)
                    {
                        mL = kvp.Value;
                        // Only items with some movement in the period get an M100 record; items
                        // with zero in and zero out are skipped even if they hold stock.
                        if (mL.iInventoryIn != 0 || mL.iInventoryOut != 0)
                        {
                            sLine = mL.Format(_Settings.Token, ++iLineCounter , _sHPNumber);
                            sw.WriteLine(sLine);
                            _iCounter_M100++;
                        }

                    }//foreach 




                    //Close
                    sLine = ClosingRec(++iLineCounter, _sHPNumber, sFileId, _iCounter_C100 + _iCounter_D110 + _iCounter_D120 + _iCounter_B110 + _iCounter_M100);

                    // The total passed to ClosingRec excludes A100 and Z900, which ClosingRec adds
                    // back. For example, 3 C100 plus 5 D110 gives 8 and a written total of 10,
                    // equal to the last line number.
                    sw.WriteLine(sLine);
                    sw.Flush();
                    sw.Close();
                }
            }

            catch (Exception ex)
            {
                // sSQL holds the most recently assigned query text, which shows roughly how far
                // the run got.
                CLogger.LogErr("MakeFiles_0: " + sPath + "; " + dtStart.ToShortDateString() + "; " + dtEnd.ToShortDateString() + " sSQL: " + sSQL , ex);
                bRes = false;
            }



            // The INI file is written only when the data file succeeded, and its counts come from
            // the same counters as the Z900 total.
            if (bRes)
            {
                // This path always passes language code 0.
                short iLangCode = 0;
                bRes = CreateINI(_iCounter_C100 + _iCounter_D110 + _iCounter_D120 + _iCounter_B110 + _iCounter_M100, _sHPNumber, _sTikNikuyNumber, _sHPCompanyNumber, sFileId,
                _sRishumTochnaNumber, _sMidaLiaHPNumber, sPath, _sBusinessName, _sArrdessStreet, _sAddressAptNo, _sCity, _sZipCode, dtStart, dtEnd, dtNow, iLangCode);
                    
            }


            return bRes;
        }//public void MakeFiles()

        /// <summary>
        /// Builds OPENFRMT\&lt;8-char business number&gt;.&lt;year suffix&gt;\&lt;MMDDHHmm&gt;
        /// under _sDriveLetter and returns it, or an empty string if the folder does not exist
        /// afterwards. _sDriveLetter is prepended as-is, so it must end with a separator.
        /// </summary>
        public string CreateDir(System.DateTime dtNow)
        {
            string sBinderText = _sHPNumber;
            // The business number is left-padded with zeros to 8 characters or cut to its first 8.
            // For example, "12345" gives "00012345" and "1234567890" gives "12345678".
            while (sBinderText.Length < 8)
            {
                sBinderText = "0" + sBinderText;
            }
            if (sBinderText.Length > 8)
            {
                sBinderText = sBinderText.Substring(0, 8);
            }

            string sTest = dt.Now().Year.ToString();

            // A four-character year keeps its last two characters; a year of any other length is
            // used whole.
            if (sTest.Length == 4)
            {
                sTest = sTest.Substring(2, 2);
            }
            // Each part is zero-padded to two digits, so month 3, day 7, hour 9 and minute 5 give
            // "03070905".
            string sNowMonth = dtNow.Month.ToString();
            if (sNowMonth.Length < 2) { sNowMonth = "0" + sNowMonth; }
            string sNowDay = dtNow.Day.ToString();
            if (sNowDay.Length < 2) { sNowDay = "0" + sNowDay; }
            string sNowHour = dtNow.Hour.ToString();
            if (sNowHour.Length < 2) { sNowHour = "0" + sNowHour; }
            string sNowMinute = dtNow.Minute.ToString();
            if (sNowMinute.Length < 2) { sNowMinute = "0" + sNowMinute; }


            string sFile = _sDriveLetter + "OPENFRMT" + "\\" + sBinderText + "." + sTest + "\\" + sNowMonth + sNowDay + sNowHour + sNowMinute;
            // Errors from CreateDirectory are swallowed and the Exists check decides the result,
            // so a folder that already existed is also returned.
            try
            {
                Directory.CreateDirectory(sFile);
            }
            catch { }

            if (Directory.Exists(sFile))
            {
                return sFile;
            }

            return "";
        } //private void CreateDir()



        //Main rec A100
        private string OpeningRec(int iLineCounter, string sHPNumber, string sFileId)
        {
            // Builds the A100 record from fields passed through CStr.Format with a width and fill
            // character: line number 9, business number 9, file id 15, then a constant marker and
            // 50 spaces.
            string sLine = "";
            sLine += "A100";
            sLine += CStr.Format(iLineCounter, 9, "0");
            sLine += CStr.Format(sHPNumber, 9, "0");
            sLine += CStr.Format(sFileId, 15, "0");
            sLine += "&OF1.31&"; //constant
            sLine += CStr.Format("", 50, " ");

            return sLine;
        }//private void OpeningRec()

        //Main rec Z900
        private string ClosingRec(int iLineCounter, string sHPNumber, string sFileId, int iLineCounter2)
        {
            // Same layout as A100 with code Z900, plus a 15-wide record total before the trailing
            // spaces.
            string sLine = "";
            sLine += "Z900";
            sLine += CStr.Format(iLineCounter, 9, "0");
            sLine += CStr.Format(sHPNumber, 9, "0");
            sLine += CStr.Format(sFileId, 15, "0");
            sLine += "&OF1.31&"; //constant
            // The total counts A100 and Z900 as well as the body records, so callers pass the body
            // count only.
            sLine += CStr.Format(iLineCounter2 + 2, 15, "0"); // number of lines + 2 (A100,Z900)
            sLine += CStr.Format("", 50, " ");

            return sLine;
        }//private void ClosingRec()


        /// <summary>
        /// Returns 15 random decimal digits from a new Random; leading zeros are kept because the
        /// digits are appended as text.
        /// </summary>
        private string FileId()
        {
            string sFileId = "";
            int iRand;

            Random r = new Random();
            for (int i = 0; i < 15; i++)
            {
                iRand = r.Next(0, 10); //0 to 9
                sFileId += iRand.ToString();
            }
            return sFileId;
        }

        ////////////////////////// INI FILE  ///////////////////////////////////
        private bool CreateINI(int iLinesCount, string sHPNumber, string sTikNikuyNumber, string sHPCompanyNumber, string sFileId,
            string sRishumTochnaNumber, string sMidaLiaHPNumber, string sPath, string sBussinessName, string sArrdessStreet, string sAddressAptNo,
            string sCity, string sZipCode, System.DateTime dtStart, System.DateTime dtEnd, System.DateTime dtProcessStart, short iLangCode)
        {
            // Builds the single A000 line, then writes it to INI.txt, overwriting any earlier
            // file, followed by one line per record code with its count in 15 characters. The
            // sRishumTochnaNumber conversion and the version split run outside the try. A
            // non-numeric number or a version with fewer than two dot parts therefore throws out
            // to the caller instead of returning false.
            string sLine = "";

            ////A000
            sLine += "A000";
            sLine += CStr.Format("", 5, " ");
            // Same plus-two total as Z900, so both files state the same record count.
            sLine += CStr.Format(iLinesCount + 2, 15, "0"); // number of lines + 2 (A100,Z900)
            sLine += CStr.Format(sHPNumber, 9, "0"); 
            sLine += CStr.Format(sFileId, 15, "0"); 
            sLine += "&OF1.31&"; //constant 
            sLine += CStr.Format(System.Convert.ToInt32(sRishumTochnaNumber), 8, "0"); 
            sLine += CStr.Format(_sSoftwareName, 20, " "); 
            string sVersionForOpenFrmt ;
            try
            {
                sVersionForOpenFrmt = _Settings.mdb.GetParam("VersionDots");
            }
            catch
            {
                sVersionForOpenFrmt = "99.1.9.9";

            }
            string[] aS2 = sVersionForOpenFrmt.Split(Convert.ToChar("."));
            sVersionForOpenFrmt = aS2[0] + "." + aS2[1] + ".X.X"; 
            sLine += CStr.Format(sVersionForOpenFrmt, 20, " ");
            sLine += CStr.Format(sMidaLiaHPNumber, 9, "0"); 
            sLine += CStr.Format("MidaLia", 20, " "); 
            sLine += "2"; 
            sLine += CStr.Format(sPath, 50, " ");
            sLine += "0";
            sLine += "1";
            sLine += CStr.Format(sHPCompanyNumber, 9, "0");
            sLine += CStr.Format(sTikNikuyNumber, 9, "0");
            sLine += CStr.Format("", 10, " ");
            sLine += CStr.Format(sBussinessName, 50, " ");
            sLine += CStr.Format(sArrdessStreet, 50, " ");
            sLine += CStr.Format(sAddressAptNo, 10, " ");
            sLine += CStr.Format(sCity, 30, " ");
            sLine += CStr.Format(sZipCode, 8, " ");
            sLine += CStr.Format("0", 4, "0"); //tel area code
            sLine += CStr.FormatDate(dtStart);
            sLine += CStr.FormatDate(dtEnd);
            sLine += CStr.FormatDate(dtProcessStart);
            sLine += CStr.FormatTime(dtProcessStart);
            sLine += CStr.Format((int) iLangCode, 1, "0"); 
            sLine += "1"; //no rationing
            sLine += CStr.Format("Winrar", 20, " ");
            sLine += CStr.Format("ILS", 3, " ");
            sLine += CStr.Format("1", 1, " "); //if there are more than one invoice
            sLine += CStr.Format("", 46, " ");

            try
            {
                using (StreamWriter sw = new StreamWriter(sPath + "\\INI.txt", false, Encoding.GetEncoding("ISO-8859-8-I")))
                {
                    sw.WriteLine(sLine);


                    sLine = "";
                    sLine += CStr.Format("C100", 4, " ");
                    sLine += CStr.Format(_iCounter_C100, 15, "0");
                    sw.WriteLine(sLine);

                    sLine = "";
                    sLine += CStr.Format("D110", 4, " ");
                    sLine += CStr.Format(_iCounter_D110, 15, "0");
                    sw.WriteLine(sLine);

                    sLine = "";
                    sLine += CStr.Format("D120", 4, " ");
                    sLine += CStr.Format(_iCounter_D120, 15, "0");
                    sw.WriteLine(sLine);

                    sLine = "";
                    sLine += CStr.Format("B110", 4, " ");
                    sLine += CStr.Format(_iCounter_B110, 15, "0");
                    sw.WriteLine(sLine);

                    sLine = "";
                    sLine += CStr.Format("M100", 4, " ");
                    sLine += CStr.Format(_iCounter_M100, 15, "0");
                    sw.WriteLine(sLine);

                }//using


            }
            catch (Exception ex)
            {
                CLogger.LogErr("CreateINI", ex);
                return false;
            }

            return true;
        }

        /// <summary>
        /// Shows the run summary in a modal HTML dialog, rendering xmlSuccessTotal through an XSL
        /// chosen for the token's language. Call it after MakeFiles so the counters and dates are
        /// set.
        /// </summary>
        public void DlgSuccessTotal(string sPath, System.DateTime dtNow)
        {
            string sXML = xmlSuccessTotal(sPath, dtNow);
            frmSimpleHtml To = new frmSimpleHtml(_Settings.Token);
            To.sTitle = "מבנה אחיד";
            To.sXslPath = EZMiscForms.XslFactory.XmlXslPath(_Token, _Mdb , _Token.eLang , "OPENFRMT_End.xsl");
            To.sXML = sXML;
            To.LoadHtml(500, 360, _Mdb);
            To.ShowDialog();
        }

        /// <summary>
        /// Builds the summary XML by plain string concatenation from the instance fields and the
        /// given path and time. A Record element is added for a record code only when its counter
        /// is above zero, so codes with no records are absent.
        /// </summary>
        public string xmlSuccessTotal(string sPath, System.DateTime dtNow)
        {
            string sXML = "";
            sXML = "<root>";
            sXML += "<sHPNumber>" + _sHPNumber + "</sHPNumber>";
            sXML += "<InvoiceBusinessName>" + _sBusinessName + "</InvoiceBusinessName>"; 
            sXML += "<sPath>" + sPath + "</sPath>"; 
            sXML += "<sdtStart>" + _dtStart.ToShortDateString() + "</sdtStart>";
            sXML += "<sdtEnd>" + _dtEnd.ToShortDateString() + "</sdtEnd>";
            sXML += "<sSoftware>" + "MidaLia - " + "הנחש" + "</sSoftware>";
            sXML += "<sRishumTochnaNumber>" + _sRishumTochnaNumber + "</sRishumTochnaNumber>";
            sXML += "<sdtNow>" + dtNow.ToShortDateString() + "</sdtNow>";
            sXML += "<sTime>" + dtNow.ToLongTimeString() + "</sTime>";
            if ( _iCounter_C100 > 0 )
            {
                sXML += "<Record>";
                sXML += "<sRecCode>C100</sRecCode>";
                sXML += "<sDesc>כותרת מסמך</sDesc>";
                sXML += "<iCount>" + _iCounter_C100.ToString() + "</iCount>";
                sXML += "</Record>";
            }

            if ( _iCounter_D110 > 0 )
            {
                sXML += "<Record>";
                sXML += "<sRecCode>D110</sRecCode>";
                sXML += "<sDesc>פרטי מסמך</sDesc>";
                sXML += "<iCount>" + _iCounter_D110.ToString() + "</iCount>";
                sXML += "</Record>";
            }

            if ( _iCounter_D120 > 0 )
            {
                sXML += "<Record>";
                sXML += "<sRecCode>D120</sRecCode>";
                sXML += "<sDesc>פרטי קבלות</sDesc>";
                sXML += "<iCount>" + _iCounter_D120.ToString() + "</iCount>";
                sXML += "</Record>";
            }

            if ( _iCounter_B110 > 0 )
            {
                sXML += "<Record>";
                sXML += "<sRecCode>B110</sRecCode>";
                sXML += "<sDesc>חשבון בהנהלת חשבונות</sDesc>";
                sXML += "<iCount>" + _iCounter_B110.ToString() + "</iCount>";
                sXML += "</Record>";
            }

            if (_iCounter_M100 > 0)
            {
                sXML += "<Record>";
                sXML += "<sRecCode>M100</sRecCode>";
                sXML += "<sDesc>פריט במלאי</sDesc>";
                sXML += "<iCount>" + _iCounter_M100.ToString() + "</iCount>";
                sXML += "</Record>";
            }


            sXML += "</root>";

            return sXML;
        }

		
	
    }//COpenFrmt
}
