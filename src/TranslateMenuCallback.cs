namespace MidaLia
{
    /// <summary>Translates the main window's menus from another thread.</summary>
    public delegate void TranslateMenuCallback();
}
