/*
 * Creates coupon series and their coupon lines for an item, or assigns existing lines to a client
 * and status. InsUpd reads the public fields the caller has filled in and takes one of two routes.
 * With no web service set, it builds SQL text by replacing @ placeholders and runs it through the
 * mdb object; otherwise it passes the same values to the service calls. A new series is asked for
 * with iSeriesId 0, and its lines are numbered on from sCouponSerialNoStart or taken from
 * aRandomCouponNumbers. Service, or else mdb, has to be set before InsUpd is called.
 */
using System;
using System.Windows.Forms;


namespace MidaLia
{
    public class CCouponHeaderLine
    {
        /// <summary>
        /// Zero asks InsUpd for a new series; the local route and the random service route
        /// overwrite it with the id they allocate, so a later call on the same object takes the
        /// existing-series branch.
        /// </summary>
        public short iSeriesId;
        public short iCouponItemId;
        public short iCouponId;
        public bool bRandomCouponNumbers;
        /// <summary>
        /// Start number for sequential lines; in the local route a new series is made only when
        /// this is non-empty, and for sequential numbering only when it also parses as a 64-bit
        /// integer.
        /// </summary>
        public string sCouponSerialNoStart;
        /// <summary>
        /// Read only when bRandomCouponNumbers is set; null and empty entries are skipped, and only
        /// the service route trims each entry first.
        /// </summary>
        public string[] aRandomCouponNumbers;
        /// <summary>
        /// Count of lines to create for a new sequential series, or count of lines to assign when
        /// iSeriesId names an existing series.
        /// </summary>
        public int iQty;
        public DateTime dtValidStart;
        public DateTime dtValidEnd;
        public decimal cValue;
        public int iUpdateBy;
        public bool bDynamicSeries;

        /// <summary>
        /// Database object used only when _Service is null.
        /// </summary>
        EZdb.CMdb _mdb;
        public EZdb.CWebService _Service;

        /// <summary>
        /// Write-only; a non-null value sends InsUpd through the web service instead of direct SQL.
        /// </summary>
        public EZdb.CWebService Service
        {
            set
            {
                _Service = value;
            }
        }
        
        public EZdb.CMdb mdb
        {
            set 
            {
                _mdb = value; 
            }
        }

        /// <summary>
        /// Writes iStatus and iClientId to the lines it creates or assigns, and returns the series
        /// id handled, 0 when the local route creates nothing, or the service result on the
        /// sequential service path.
        /// </summary>
        public int InsUpd(Int16 iItemId, Int32 iClientId, Int16 iStatus)
        {
            Int32 iCouponInternalKey;
            String sSQL = "", sSQLMax = "", sSQLHeaderIns = "", sSQLUpd = "", sSQLIns = "";

            // Local route: each value is spliced into the SQL text by string replacement, so
            // string values get their single quotes doubled and numbers and dates are written in
            // fixed formats.
            if (_Service == null)
            {
                sSQLUpd = "UPDATE CouponLines set iStatus = @iStatus, iClientId = @iClientId WHERE iItemId = @iItemId and iCouponId = @iCouponId and iCouponInternalKey = @iCouponInternalKey";
                sSQLHeaderIns = "INSERT INTO CouponHeader (iItemId, iSeriesId, iCouponId, sCouponSerialNoStart, iQty, dtValidStart, dtValidEnd, cValue, iUpdateBy, dtUpdate, bDynamicSeries) " +
                                " VALUES(@iItemId, @iSeriesId, @iCouponId, '@sCouponSerialNo', @iQty, '@dtValidStart', '@dtValidEnd', @cValue, @iUpdateBy, '@dtUpdate', @bDynamicSeries)";
                sSQLIns = "INSERT INTO CouponLines (iItemId, iSeriesId, iCouponId, iCouponInternalKey, sCouponNo, iStatus, iClientId) VALUES(@iItemId, @iSeriesId, @iCouponId, @iCouponInternalKey, '@sCouponNo', @iStatus, @iClientId)";
                
                // Zero means a new series: the header goes in first, then its lines.
                if (iSeriesId == 0)
                {
                    Int64 iFirstNumber;
                    // coupons numbered on from their first number: a series is made only from a number
                    if (sCouponSerialNoStart.Length > 0 && (bRandomCouponNumbers || Int64.TryParse(sCouponSerialNoStart, out iFirstNumber)))
                    {
                        // Next series id is one above the item's highest, e.g. max 4 gives 5; if
                        // the result cannot be converted, counting starts from 0, so the first
                        // series gets 1.
                        sSQLMax = "select max(iSeriesId) from CouponHeader where iItemId = @iItemId";
                        sSQLMax = sSQLMax.Replace("@iItemId", iItemId.ToString());
                        try
                        {
                            iSeriesId = Convert.ToInt16(_mdb.ExecuteScaler(sSQLMax));
                        }
                        catch
                        {
                            iSeriesId = 0;
                        }
                        iSeriesId++;
                        // If sSQL is still empty after this block, no series was allowed, and the
                        // method falls through to return 0.
                        sSQL = sSQLHeaderIns;
                    }

                    if (sSQL.Length > 0)
                    {
                        sSQL = sSQL.Replace("@iSeriesId", iSeriesId.ToString());
                        sSQL = sSQL.Replace("@iItemId", iItemId.ToString());
                        sSQL = sSQL.Replace("@sCouponSerialNo", sCouponSerialNoStart.Replace("'", "''"));
                        sSQL = sSQL.Replace("@iQty", iQty.ToString());
                        // Dates go in as yyyy-MM-dd text, so the time of day is dropped.
                        sSQL = sSQL.Replace("@dtValidStart", dtValidStart.ToString("yyyy-MM-dd"));
                        sSQL = sSQL.Replace("@dtValidEnd", dtValidEnd.ToString("yyyy-MM-dd"));
                        // Invariant culture keeps '.' as the decimal separator, so 12.5 is not
                        // written as 12,5 under a comma-decimal culture, which would split it into
                        // two VALUES items.
                        sSQL = sSQL.Replace("@cValue", cValue.ToString(System.Globalization.CultureInfo.InvariantCulture));
                        sSQL = sSQL.Replace("@iCouponId", iCouponId.ToString());
                        sSQL = sSQL.Replace("@iUpdateBy", iUpdateBy.ToString());
                        sSQL = sSQL.Replace("@dtUpdate", EZCommon.dt.Now().ToString("yyyy-MM-dd HH:mm:ss"));
                        sSQL = sSQL.Replace("@bDynamicSeries", bDynamicSeries ? "1" : "0");

                        // Lines are written only after the header insert succeeds; if it fails,
                        // iSeriesId already holds the new id, and the final return passes it back.
                        if (_mdb.ExecuteSQL(sSQL))
                        {
                            sSQLIns = sSQLIns.Replace("@iItemId", iItemId.ToString());
                            sSQLIns = sSQLIns.Replace("@iSeriesId", iSeriesId.ToString());
                            sSQLIns = sSQLIns.Replace("@iCouponId", iCouponId.ToString());
                            sSQLIns = sSQLIns.Replace("@iClientId", iClientId.ToString());
                            sSQLIns = sSQLIns.Replace("@iStatus", iStatus.ToString());

                            // Internal keys come from one counter per item across all its series,
                            // going on from one above the current highest.
                            sSQLMax = "select max(iCouponInternalKey) from CouponLines where iItemId = @iItemId";
                            sSQLMax = sSQLMax.Replace("@iItemId", iItemId.ToString());
                            try
                            {
                                iCouponInternalKey = Convert.ToInt32(_mdb.ExecuteScaler(sSQLMax));
                            }
                            catch
                            {
                                iCouponInternalKey = 0;
                            }
                            iCouponInternalKey++;

                            if (bRandomCouponNumbers == false)
                            {
                                // Example: start "1000" with iQty 3 gives coupon numbers 1000,
                                // 1001 and 1002 with internal keys k, k+1 and k+2; leading zeros
                                // in the start are not kept.
                                for (int i = 0; i < iQty; i++)
                                {
                                    String sNewCouponNo = sCouponSerialNoStart;
                                    Int64 iNewNumber = 0;

                                    try{
                                        // If the conversion throws, the coupon number stays 0 for
                                        // that line.
                                        iNewNumber = System.Convert.ToInt64(sNewCouponNo);
                                        iNewNumber += i;
                                    }
                                    catch
                                    {

                                    }

                                    sSQL = sSQLIns;
                                    sSQL = sSQL.Replace("@sCouponNo", iNewNumber.ToString());
                                    sSQL = sSQL.Replace("@iCouponInternalKey", (iCouponInternalKey + i).ToString());
                                    _mdb.ExecuteSQL(sSQL);
                                }
                            }
                            else
                            {
                                Int32 iQtyActual = 0;
                                // Entries are inserted as given, without trimming; the key and the
                                // count go up only on a successful insert, so failed numbers leave
                                // no gap in the keys.
                                for (int i = 0; i < aRandomCouponNumbers.Length; i++)
                                {
                                    String sNewCouponNo = aRandomCouponNumbers[i];

                                    if (sNewCouponNo != null)
                                    {
                                        if (sNewCouponNo.Length > 0)
                                        {
                                            sSQL = sSQLIns;
                                            sSQL = sSQL.Replace("@sCouponNo", sNewCouponNo.ToString().Replace("'", "''"));
                                            sSQL = sSQL.Replace("@iCouponInternalKey", iCouponInternalKey.ToString());
                                            bool bIns = _mdb.ExecuteSQL(sSQL);

                                            if (bIns == true)
                                            {
                                                iCouponInternalKey++;
                                                iQtyActual++;
                                            }
                                            else
                                            {
                                                EZMisc.CLogger.LogErr("Ins Coupon Failed, Coupon No:" + sNewCouponNo);
                                            }
                                        }
                                    }
                                }

                                // With no successful insert, the header keeps the requested iQty.
                                if (iQtyActual>0)
                                {
                                    // update Header with the quantity actually inserted
                                    sSQL = "update CouponHeader set iQty = @iQty where iItemId = @iItemId and iSeriesId = @iSeriesId";
                                    sSQL = sSQL.Replace("@iItemId", iItemId.ToString());
                                    sSQL = sSQL.Replace("@iSeriesId", iSeriesId.ToString());
                                    sSQL = sSQL.Replace("@iQty", iQtyActual.ToString());
                                    _mdb.ExecuteSQL(sSQL);
                                }
                            }

                            return iSeriesId;
                        }
                    }
                }
                else
                {
                    //Serial Number already assigned, 
                    sSQLUpd = sSQLUpd.Replace("@iItemId", iItemId.ToString());
                    sSQLUpd = sSQLUpd.Replace("@iSeriesId", iSeriesId.ToString());
                    sSQLUpd = sSQLUpd.Replace("@iCouponId", iCouponId.ToString());
                    sSQLUpd = sSQLUpd.Replace("@iClientId", iClientId.ToString());
                    sSQLUpd = sSQLUpd.Replace("@iStatus", iStatus.ToString());

                    //Look for first vacant
                    sSQLMax = "select min(iCouponInternalKey) from CouponLines where iItemId = @iItemId and iSeriesId = @iSeriesId and iStatus = 0";
                    sSQLMax = sSQLMax.Replace("@iItemId", iItemId.ToString());
                    sSQLMax = sSQLMax.Replace("@iSeriesId", iSeriesId.ToString());
                    // Assignment starts at the lowest key in this series whose status is still 0.
                    iCouponInternalKey = _mdb.ExecuteIntScalar(sSQLMax);

                    // Keys are then taken in sequence without their status being read again, e.g.
                    // a first vacant key of 40 with iQty 3 updates keys 40, 41 and 42.
                    for (int i = 0; i < iQty; i++)
                    {
                        sSQL = sSQLUpd;
                        sSQL = sSQL.Replace("@iCouponInternalKey", iCouponInternalKey.ToString());
                        _mdb.ExecuteSQL(sSQL);
                        iCouponInternalKey++;
                    }
                    return iSeriesId;
                }
            }
            else
            {
                // Service route: a null start is sent as an empty string, which also keeps the
                // Length checks below from throwing.
                if (sCouponSerialNoStart == null)
                {
                    sCouponSerialNoStart = "";
                }

                // A start date more than 20 years back, such as an unset DateTime, is replaced,
                // and both dates become now.
                if (dtValidStart < EZCommon.dt.Now().AddYears(-20))
                {
                    dtValidEnd = EZCommon.dt.Now();
                    dtValidStart = dtValidEnd;
                }

                if (bRandomCouponNumbers == false)
                {
                    // With neither an existing series nor a start number, nothing is sent and
                    // iSeriesId is returned unchanged; Convert.ToInt16 throws if iQty is above
                    // 32767.
                    if (iSeriesId > 0 || sCouponSerialNoStart.Length > 0)
                    {
                        // The service result is returned as it is, and iSeriesId is not updated on
                        // this path.
                        return _Service.InsUpdCouponHeader(iItemId, iSeriesId, iCouponId, sCouponSerialNoStart, System.Convert.ToInt16(iQty), dtValidStart, dtValidEnd, cValue, iStatus, iUpdateBy, iClientId, false, bDynamicSeries);
                    }
                }
                else
                {
                    Int32 iSuccess = 0;

                    if (iSeriesId > 0 || sCouponSerialNoStart.Length > 0)
                    {
                        // Header is required for random coupon numbers, Lines are inserted one at a time.
                        iSuccess = _Service.InsUpdCouponHeader(iItemId, iSeriesId, iCouponId, sCouponSerialNoStart, System.Convert.ToInt16(iQty), dtValidStart, dtValidEnd, cValue, iStatus, iUpdateBy, iClientId, true, bDynamicSeries); 
                    }

                    // Lines are sent only for a new series whose header call returned a positive
                    // id, which then becomes iSeriesId.
                    if (iSeriesId == 0 && iSuccess > 0)
                    {
                        iSeriesId = System.Convert.ToInt16(iSuccess);

                        Int32 iQtyActual = 0;
                        for (int i = 0; i < aRandomCouponNumbers.Length; i++)
                        {
                            String sNewCouponNo = aRandomCouponNumbers[i] == null ? null : aRandomCouponNumbers[i].Trim();
                            if (sNewCouponNo != null)
                            {
                                if (sNewCouponNo.Length > 0)
                                {
                                    // Each line is sent with internal key 0; a positive result
                                    // counts the line, otherwise it is logged and skipped.
                                    iSuccess = _Service.InsUpdCouponLines(iItemId, iSeriesId, iCouponId, 0, sNewCouponNo, iStatus, cValue, iClientId, dtValidEnd, System.Convert.ToDateTime("2001-01-01"), 0);

                                    if (iSuccess > 0)
                                    {
                                        iQtyActual++;
                                    }
                                    else
                                    {
                                        EZMisc.CLogger.LogErr("Ins Coupon Failed, Coupon No:" + sNewCouponNo);
                                    }
                                }
                            }
                        }

                        if (iQtyActual>0)
                        {
                            // A second header call, with an empty start, value 0 and client -1,
                            // sends the count actually inserted, e.g. 10 numbers with 2 failures
                            // sends 8.
                            iSuccess = _Service.InsUpdCouponHeader(iItemId, iSeriesId, iCouponId, "", System.Convert.ToInt16(iQtyActual), dtValidStart, dtValidEnd, 0, iStatus, iUpdateBy, -1, true, bDynamicSeries);
                        }
                    }
                    
                }

            }

            // Returns the new id after the random service route, and the current field on any
            // route that ends without an earlier return.
            return iSeriesId;
        }

    }
}
