/*
 * Loads receipt and slip printer settings from database parameters into the inherited printer
 * fields. It chooses one of three printer modes, and each mode fills its own printer names. OPOS
 * is used when bPosPrinter is "True". EPOS is used when it is not but a credit slip printer name
 * is set. Standard is used otherwise. Display width and paper type are then set in every case that
 * does not throw, and any exception that escapes the inner guards is logged after the printer
 * fields are reset to Standard with empty names.
 */
using System;
using EZMisc;

namespace MidaLia
{
    public class CPrintSettings : EZMisc.BCPrintSettings
    {
        /// <summary>
        /// The argument must be a CMdb; any other type throws at the cast, outside the try.
        /// </summary>
        public override void Init(object a_mdb)
        {
            string sVal;
            bool bVal;

            EZdb.CMdb _mdb = (EZdb.CMdb)a_mdb;

            try
            {


                // 1. Credit Slip.
                try
                {
                    // Missing, failing and "0" values all end up as an empty name, so later code
                    // can test Length alone.
                    sVal = _mdb.GetParam("sAltPrn_EZCreditSlip");
                }
                catch
                {
                    sVal = "";
                }

                if (sVal == null)
                    sVal = "";

                if (sVal == "0")
                    sVal = "";

                sAltPrn_EZCreditSlip = sVal;

                // 2. POS printer.
                bVal = _mdb.GetParam("bPosPrinter") == true.ToString();
                if (bVal)
                {

                    ePosPrinter = ePosPrinter_t.Opos;

                    sPosPrinterName = _mdb.GetParam("sPosPrinter") + "";

                    int iCharSet = 0;
                    try
                    {
                        // A missing or non-numeric character set leaves 0.
                        iCharSet = Convert.ToInt32(_mdb.GetParam("iCharacterSet"));
                    }
                    catch { }
                    try
                    {
                        iCharSet_OposOnly = iCharSet;
                    }
                    catch { }

                    try
                    {
                        sVal = _mdb.GetParam("sPosKitchenPrinter");
                    }
                    catch
                    {
                        sVal = "";
                    }

                    if (sVal == null)
                        sVal = "";

                    if (sVal == "0")
                        sVal = "";

                    sKitchenPosPrinterName = sVal;

                    try
                    {
                        sVal = _mdb.GetParam("sPosBarPrinter");
                    }
                    catch
                    {
                        sVal = "";
                    }

                    if (sVal == null)
                        sVal = "";

                    if (sVal == "0")
                        sVal = "";

                    sBarPosPrinterName = sVal;
                }
                else
                {
                    // Check this only if the POS printer was not set
                    if (sAltPrn_EZCreditSlip.Length > 0)
                    {
                        ePosPrinter = ePosPrinter_t.Epos;
                        sPosPrinterName = sAltPrn_EZCreditSlip;

                        try
                        {
                            sVal = _mdb.GetParam("sEPOS_KitchenPRN");
                        }
                        catch
                        {
                            sVal = "";
                        }

                        if (sVal == null)
                            sVal = "";

                        if (sVal == "0")
                            sVal = "";

                        sKitchenPosPrinterName = sVal;

                        try
                        {
                            sVal = _mdb.GetParam("sEPOS_BarPRN");
                        }
                        catch
                        {
                            sVal = "";
                        }

                        if (sVal == null)
                            sVal = "";

                        if (sVal == "0")
                            sVal = "";

                        sBarPosPrinterName = sVal;

                        try
                        {
                            sVal = _mdb.GetParam("iEPosCharsPerLine");
                        }
                        catch
                        {
                            sVal = "";
                        }

                        // An empty, missing or "0" value means 30 characters per line. A
                        // non-numeric value is not guarded here; it throws to the outer catch,
                        // which falls back to Standard.
                        if (sVal == null || sVal == "")
                            sVal = "30";

                        if (sVal == "0")
                            sVal = "30";

                        iCharsPerLine = Convert.ToInt32(sVal);

                        try
                        {
                            sVal = _mdb.GetParam("iEPosLeftOffset");
                        }
                        catch
                        {
                            sVal = "";
                        }

                        // A missing or empty offset becomes 0, and the try below also turns a
                        // non-numeric one into 0.
                        if (sVal == null || sVal == "")
                            sVal = "0";

                        if (sVal == "0")
                            sVal = "0";
                        try
                        {
                            iLeftOffset = Convert.ToInt32(sVal);
                        }
                        catch
                        {
                            iLeftOffset = 0;
                        }
                    

                    }
                    else
                    {
                        ePosPrinter = ePosPrinter_t.Standard;
                        sPosPrinterName = sKitchenPosPrinterName =sBarPosPrinterName =  "";
                    }
                }

                // 3. Width of narrow displays - Always
                int iWidth = 0;
                try
                {
                    // A missing, non-numeric or zero width becomes 300.
                    iWidth = Convert.ToInt32(_mdb.GetParam("iNarrowDisplayWidth"));
                }
                catch { }
                if (iWidth == 0)

                    iWidth = 300;
                iPageWidth_EposOnly = iWidth;

                // 4. Paper type
                iPrnSlipType = 0;
                // The slip type starts at 1; narrow invoice printing adds 4, giving 5.
                iPrnSlipType++;     // Legacy. Keep.

                // 5. Now check if we are on Narrow Paper
                try
                {
                    // bVal is reset first, so a failing read counts as not narrow instead of
                    // reusing the POS printer flag from above.
                    bVal = false;
                    bVal = _mdb.GetParam("bInvoiceNarrowPrint") == true.ToString();
                }
                catch { }
                if (bVal)
                    iPrnSlipType += 4;
            }
            catch (Exception r)
            {
                // Width and slip type keep whatever was set before the failure; only the printer
                // mode and names are reset.
                sAltPrn_EZCreditSlip = "";
                ePosPrinter = ePosPrinter_t.Standard;
                sPosPrinterName = sKitchenPosPrinterName = sBarPosPrinterName = "";
                CLogger.LogErr("CPrinterSettings.Init", r);
            }
        }
    }
}
