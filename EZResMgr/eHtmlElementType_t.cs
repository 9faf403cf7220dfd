namespace EZResMgr
{
    /// <summary>The kind of an input of a page (CArrayHtmlElement): what its value is read from and written to.</summary>
    public enum eHtmlElementType_t
    {
        TextBox = 0,
        CheckBox = 1,
        DropDownList = 2,
        ButtonID = 3
    }
}
