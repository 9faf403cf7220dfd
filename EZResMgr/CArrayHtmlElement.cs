using System.Windows.Forms;

namespace EZResMgr
{
    /// <summary>The inputs of a page that share a name, one a line of a list on the page: [i] is the input of line i (null where the page has none).</summary>
    public class CArrayHtmlElement
    {
        private WebBrowser _WebBrowser;
        private string _sName;
        private eHtmlElementType_t _eType;

        public CArrayHtmlElement(WebBrowser a_WebBrowser, string a_sName, eHtmlElementType_t a_eType)
        {
            _WebBrowser = a_WebBrowser;
            _sName = a_sName;
            _eType = a_eType;
        }

        public CGuiElement this[int iIndex]
        {
            get
            {
                if (_WebBrowser == null || _WebBrowser.Document == null)
                    return null;
                HtmlElementCollection lst = _WebBrowser.Document.All.GetElementsByName(_sName);
                if (iIndex < 0 || iIndex >= lst.Count)
                    return null;
                return new CGuiElement(lst[iIndex], _eType);
            }
        }
    }
}
