using System.Collections.Generic;
using EZCommon;

namespace EZResMgr.MyClasses
{
    /// <summary>The credit cards kept with an order.</summary>
    public class CreditCards : List<CCard>
    {
    }
}
