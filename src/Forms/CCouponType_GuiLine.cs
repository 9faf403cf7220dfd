/*
 * Wraps the controls at one fixed position across eighteen name-keyed collections of HTML form
 * controls hosted in a WebBrowser, and exposes each control as a property. The constructor builds
 * every collection against the same browser and tags each with the kind of control it holds. After
 * that, each property indexes its own collection with the same stored position, so one instance
 * always addresses a single position across all of them. Getters turn any indexing failure into
 * null, while setters let failures propagate.
 */
using EZResMgr;
using EZResMgr.MyClasses;
using System.Windows.Forms;

namespace MidaLia.Forms
{
    public class CCouponType_GuiLine
    {
        /// <summary>
        /// Passed to every collection in the constructor and not read anywhere else in this class.
        /// </summary>
        WebBrowser webBrowser1;
        /// <summary>
        /// Position that every property uses on its collection; it is fixed at construction, so
        /// addressing another position needs another instance.
        /// </summary>
        int iIndex;

        /// <summary>
        /// One collection per control name, each read and written only through its matching
        /// property below and always at iIndex.
        /// </summary>
        CArrayHtmlElement _aiCouponId;
        CArrayHtmlElement _aActive;
        CArrayHtmlElement _asCouponCompanyId;
        CArrayHtmlElement _aiCouponCompanyId;
        CArrayHtmlElement _asDesc;
        CArrayHtmlElement _acCouponValue;
        CArrayHtmlElement _aiCouponType;
        CArrayHtmlElement _aMultiplyQty;
        CArrayHtmlElement _aDiscountCoupon;
        CArrayHtmlElement _adtStart;
        CArrayHtmlElement _adtEnd;
        CArrayHtmlElement _asCouponCode;
        CArrayHtmlElement _abWeekend;
        CArrayHtmlElement _abMidWeek;
        CArrayHtmlElement _abAllWeek;
        CArrayHtmlElement _abLina;
        CArrayHtmlElement _abExtra;
        CArrayHtmlElement _abLina_And_Extra;

        /// <summary>
        /// Creates all eighteen collections at once, pairing each control name with a control kind:
        /// "ddliCouponType" is the only DropDownList, "btiCouponCompanyId" the only ButtonID, and
        /// the rest are TextBox or CheckBox.
        /// </summary>
        public CCouponType_GuiLine(WebBrowser webBrowser,
            int a_iIndex)
        {

            webBrowser1 = webBrowser;
            iIndex = a_iIndex;
            _aiCouponId = new CArrayHtmlElement(webBrowser1, "tbiCouponId", eHtmlElementType_t.TextBox);
            _aActive = new CArrayHtmlElement(webBrowser1, "bActive", eHtmlElementType_t.CheckBox);
            _asCouponCompanyId = new CArrayHtmlElement(webBrowser1, "tbsCouponCompanyId", eHtmlElementType_t.TextBox);
            _aiCouponCompanyId = new CArrayHtmlElement(webBrowser1, "btiCouponCompanyId", eHtmlElementType_t.ButtonID);
            _asDesc = new CArrayHtmlElement(webBrowser1, "tbsDesc", eHtmlElementType_t.TextBox);
            _acCouponValue = new CArrayHtmlElement(webBrowser1, "tbcCouponValue", eHtmlElementType_t.TextBox);
            _aiCouponType = new CArrayHtmlElement(webBrowser1, "ddliCouponType", eHtmlElementType_t.DropDownList);
            _aMultiplyQty = new CArrayHtmlElement(webBrowser1, "bMultiplyQty", eHtmlElementType_t.CheckBox);
            _aDiscountCoupon = new CArrayHtmlElement(webBrowser1, "bDiscountCoupon", eHtmlElementType_t.CheckBox);
            _adtStart = new CArrayHtmlElement(webBrowser1, "dtStart", eHtmlElementType_t.TextBox);
            _adtEnd = new CArrayHtmlElement(webBrowser1, "dtEnd", eHtmlElementType_t.TextBox);
            _asCouponCode = new CArrayHtmlElement(webBrowser1, "tbsCouponCode", eHtmlElementType_t.TextBox);
            _abWeekend = new CArrayHtmlElement(webBrowser1, "bWeekend", eHtmlElementType_t.CheckBox);
            _abMidWeek = new CArrayHtmlElement(webBrowser1, "bMidWeek", eHtmlElementType_t.CheckBox);
            _abAllWeek = new CArrayHtmlElement(webBrowser1, "bAllWeek", eHtmlElementType_t.CheckBox);
            _abLina = new CArrayHtmlElement(webBrowser1, "bLina", eHtmlElementType_t.CheckBox);
            _abExtra = new CArrayHtmlElement(webBrowser1, "bExtra", eHtmlElementType_t.CheckBox);
            _abLina_And_Extra = new CArrayHtmlElement(webBrowser1, "bLina_And_Extra", eHtmlElementType_t.CheckBox);
        }

        /// <summary>
        /// Every property follows this pattern: the getter catches any exception from the indexer
        /// (for example a position the collection lacks) and returns null, so callers must check
        /// for null before using the result.
        /// </summary>
        public CGuiElement CouponId
        {
            get
            {
                try
                {
                    return _aiCouponId[iIndex];
                }
                catch
                {
                    return null;
                }
            }
            // Unlike the getter, this has no catch, so an indexing failure propagates, and a null
            // value throws NullReferenceException at value.ToString().
            set
            {
                // Assigns the text produced by the given element's ToString to this position's
                // Value, rather than storing the element object itself.
                _aiCouponId[iIndex].Value = value.ToString();
            }

        }
        /// <summary>
        /// Despite its Name suffix, this reads the "tbsCouponCompanyId" text box collection, which
        /// shares its base name with CouponCompanyId but uses a different prefix and control kind.
        /// </summary>
        public CGuiElement sCouponCompanyName
        {
            get
            {
                try
                {
                    return _asCouponCompanyId[iIndex];
                }
                catch
                {
                    return null;
                }
            }
            set
            {
                _asCouponCompanyId[iIndex].Value = value.ToString();
            }

        }

        /// <summary>
        /// Backed by the "btiCouponCompanyId" ButtonID collection, not the text box that
        /// sCouponCompanyName uses, so the two properties address different controls at the same
        /// position.
        /// </summary>
        public CGuiElement CouponCompanyId
        {
            get
            {
                try
                {
                    return _aiCouponCompanyId[iIndex];
                }
                catch
                {
                    return null;
                }
            }
            set
            {
                _aiCouponCompanyId[iIndex].Value = value.ToString();
            }

        }

        /// <summary>
        /// Text box property, with the same getter that returns null on failure and the same setter
        /// with no catch.
        /// </summary>
        public CGuiElement Desc
        {
            get
            {
                try
                {
                    return _asDesc[iIndex];
                }
                catch
                {
                    return null;
                }
            }
            set
            {
                _asDesc[iIndex].Value = value.ToString();
            }
        }
        /// <summary>
        /// The coupon value is kept as plain text in a text box, and nothing here parses or checks
        /// it as a number.
        /// </summary>
        public CGuiElement CouponValue
        {
            get
            {
                try
                {
                    return _acCouponValue[iIndex];
                }
                catch
                {
                    return null;
                }
            }
            set
            {
                _acCouponValue[iIndex].Value = value.ToString();
            }
        }
        /// <summary>
        /// Check box property; its setter also writes Value from the given element's ToString text.
        /// </summary>
        public CGuiElement Active
        {
            get
            {
                try
                {
                    return _aActive[iIndex];
                }
                catch
                {
                    return null;
                }
            }
            set
            {
                _aActive[iIndex].Value = value.ToString();
            }
        }
        /// <summary>
        /// The only property backed by a DropDownList collection; reads and writes go through the
        /// same Value assignment as for text boxes.
        /// </summary>
        public CGuiElement CouponType
        {
            get
            {
                try
                {
                    return _aiCouponType[iIndex];
                }
                catch
                {
                    return null;
                }
            }
            set
            {
                _aiCouponType[iIndex].Value = value.ToString();
            }
        }
        /// <summary>
        /// Check box property that follows the same getter and setter pattern.
        /// </summary>
        public CGuiElement MultiplyQty
        {
            get
            {
                try
                {
                    return _aMultiplyQty[iIndex];
                }
                catch
                {
                    return null;
                }
            }
            set
            {
                _aMultiplyQty[iIndex].Value = value.ToString();
            }
        }
        /// <summary>
        /// Check box property, independent of MultiplyQty; nothing here keeps the two consistent.
        /// </summary>
        public CGuiElement DiscountCoupon
        {
            get
            {
                try
                {
                    return _aDiscountCoupon[iIndex];
                }
                catch
                {
                    return null;
                }
            }
            set
            {
                _aDiscountCoupon[iIndex].Value = value.ToString();
            }
        }
        /// <summary>
        /// Start and end dates are text boxes, so dates pass as plain text, and nothing here parses
        /// them or checks that dtStart comes before dtEnd.
        /// </summary>
        public CGuiElement dtStart
        {
            get
            {
                try
                {
                    return _adtStart[iIndex];
                }
                catch
                {
                    return null;
                }
            }
            set
            {
                _adtStart[iIndex].Value = value.ToString();
            }

        }
        /// <summary>
        /// Same text box pattern as dtStart, with no comparison between the two values.
        /// </summary>
        public CGuiElement dtEnd
        {
            get
            {
                try
                {
                    return _adtEnd[iIndex];
                }
                catch
                {
                    return null;
                }
            }
            set
            {
                _adtEnd[iIndex].Value = value.ToString();
            }

        }
        /// <summary>
        /// Text box property; nothing here checks the code's format or whether it is unique.
        /// </summary>
        public CGuiElement sCouponCode
        {
            get
            {
                try
                {
                    return _asCouponCode[iIndex];
                }
                catch
                {
                    return null;
                }
            }
            set
            {
                _asCouponCode[iIndex].Value = value.ToString();
            }
        }
        /// <summary>
        /// The three week check boxes (bWeekend, bMidWeek, bAllWeek) are set independently, and
        /// nothing here stops bAllWeek from being set alongside the other two.
        /// </summary>
        public CGuiElement bWeekend
        {
            get
            {
                try
                {
                    return _abWeekend[iIndex];
                }
                catch
                {
                    return null;
                }
            }
            set
            {
                _abWeekend[iIndex].Value = value.ToString();
            }
        }
        /// <summary>
        /// Check box property with the same null-on-failure getter.
        /// </summary>
        public CGuiElement bMidWeek
        {
            get
            {
                try
                {
                    return _abMidWeek[iIndex];
                }
                catch
                {
                    return null;
                }
            }
            set
            {
                _abMidWeek[iIndex].Value = value.ToString();
            }
        }
        /// <summary>
        /// bLina, bExtra and bLina_And_Extra are three independent check boxes, and no rule in this
        /// class ties the combined one to the other two.
        /// </summary>
        public CGuiElement bLina
        {
            get
            {
                try
                {
                    return _abLina[iIndex];
                }
                catch
                {
                    return null;
                }
            }
            set
            {
                _abLina[iIndex].Value = value.ToString();
            }
        }
        /// <summary>
        /// Check box property with the same unguarded setter.
        /// </summary>
        public CGuiElement bExtra
        {
            get
            {
                try
                {
                    return _abExtra[iIndex];
                }
                catch
                {
                    return null;
                }
            }
            set
            {
                _abExtra[iIndex].Value = value.ToString();
            }
        }
        /// <summary>
        /// Declared after bExtra, unlike its field's place beside the other week check boxes; the
        /// order has no effect because each property touches only its own collection.
        /// </summary>
        public CGuiElement bAllWeek
        {
            get
            {
                try
                {
                    return _abAllWeek[iIndex];
                }
                catch
                {
                    return null;
                }
            }
            set
            {
                _abAllWeek[iIndex].Value = value.ToString();
            }
        }
        /// <summary>
        /// The last check box; like every property, it reads and writes only at iIndex.
        /// </summary>
        public CGuiElement bLina_And_Extra
        {
            get
            {
                try
                {
                    return _abLina_And_Extra[iIndex];
                }
                catch
                {
                    return null;
                }
            }
            set
            {
                _abLina_And_Extra[iIndex].Value = value.ToString();
            }
        }
    }
}
