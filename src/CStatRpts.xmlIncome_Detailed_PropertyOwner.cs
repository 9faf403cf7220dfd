/*
 * Holds a short overload of the property-owner detailed income report, which forwards every
 * argument unchanged to the longer overload and passes 0 as its extra last argument.
 */
using System;
using EZdb;
using MidaLia.RptGeneratorSvc;
using System.Windows.Forms;
using EZCommon;
using System.ServiceModel;
using EZMisc;

namespace MidaLia
{
    public static partial class CStatRpts
    {
        #region xmlIncome_Detailed_PropertyOwner
        public static string xmlIncome_Detailed_PropertyOwner( CInfoToken _Token, bool bHeadOffice, CMdb mdb, bool bMonthly, short iItemId, string sRptName,
                                     DateTime dtStart, DateTime dtEnd, eLang_t eLang )
        {
            return xmlIncome_Detailed_PropertyOwner(_Token, bHeadOffice, mdb, bMonthly, iItemId, sRptName, dtStart, dtEnd, eLang, 0);
        }
        #endregion
    }
}
