using System.Windows.Forms;

namespace EZResMgr
{
    /// <summary>
    /// An input of a page shown in a WebBrowser: its Value is the text of a text box or of the chosen option of a list,
    /// "True"/"False" for a check box, and the id that a button carries (its "data-id" attribute).
    /// </summary>
    public class CGuiElement
    {
        private HtmlElement _Element;
        private eHtmlElementType_t _eType;

        public CGuiElement(HtmlElement a_Element, eHtmlElementType_t a_eType)
        {
            _Element = a_Element;
            _eType = a_eType;
        }

        public string Value
        {
            get
            {
                switch (_eType)
                {
                    case eHtmlElementType_t.CheckBox:
                        return (_Element.GetAttribute("checked") == "True" || _Element.GetAttribute("checked") == "checked").ToString();
                    case eHtmlElementType_t.ButtonID:
                        return _Element.GetAttribute("data-id");
                    default:
                        return _Element.GetAttribute("value");
                }
            }
            set
            {
                switch (_eType)
                {
                    case eHtmlElementType_t.CheckBox:
                        _Element.SetAttribute("checked", value == true.ToString() || value == "1" ? "checked" : "");
                        break;
                    case eHtmlElementType_t.ButtonID:
                        _Element.SetAttribute("data-id", value);
                        break;
                    default:
                        _Element.SetAttribute("value", value);
                        break;
                }
            }
        }

        public override string ToString()
        {
            return Value;
        }
    }
}
