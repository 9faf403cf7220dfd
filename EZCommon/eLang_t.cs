namespace EZCommon
{
    /// <summary>
    /// The languages of the program (0 Hebrew, 1 English, as the Months and Countries tables hold them);
    /// the other names are the ones that parts of the program, written at other times, give to the same values.
    /// </summary>
    public enum eLang_t
    {
        Heb = 0, HEB = 0, heb = 0, eHeb = 0, Hebrew = 0, hebrew = 0, l_hebrew = 0,
        English = 1, english = 1, eLang_English = 1, _e_ENG = 1, us = 1,
        Russian = 2,
        eLang_Server = 0
    }
}
