using System;
using EZCommon;
using EZdb;
using EZMisc;

namespace EZResMgr.MyClasses
{
    /// <summary>The currencies of a property and their rates, as the station holds them in its token for reports and prices.</summary>
    public class CExchangeRates
    {
        /// <summary>
        /// Fills _Token with the property's currencies (Currencies of its invoicing property), its own currency (the
        /// iCountryCurrency setting, 1 where none is set) and the rate of each other currency (the cExchangeRate_n
        /// settings, 1 where none is set).
        /// </summary>
        public bool FillToken(CInfoToken _Token, CMdb _mdb, CItem oItem)
        {
            try
            {
                short iItemId = oItem != null && oItem.iInvoiceItemId > 0 ? oItem.iInvoiceItemId : _Token.iInvoiceItemId;
                _Token.dsCurrency = _mdb.ds("SELECT iCurrencyId, sShortDesc, sCurrencySymbol FROM Currencies WHERE iItemId = " + iItemId.ToString() + " ORDER BY iCurrencyId");
                short iCountryCurrency;
                if (short.TryParse(_mdb.GetParam(iItemId, "iCountryCurrency"), out iCountryCurrency) && iCountryCurrency > 0)
                    _Token.iCountryCurrency = iCountryCurrency;
                for (int i = 0; i < _Token.aExchangeRates.Length; i++)
                {
                    decimal cRate;
                    if (!decimal.TryParse(_mdb.GetParam(iItemId, "cExchangeRate_" + i.ToString()), System.Globalization.NumberStyles.Any, System.Globalization.CultureInfo.InvariantCulture, out cRate) || cRate <= 0)
                        cRate = 1;
                    _Token.aExchangeRates.SetValue(cRate, i);
                }
                return true;
            }
            catch (Exception ex)
            {
                CLogger.LogErr("CExchangeRates.FillToken", ex);
                return false;
            }
        }
    }
}
