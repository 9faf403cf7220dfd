namespace EZCommon
{
    /// <summary>A screen of the program that the libraries' screens and events may be handed (the main window is one).</summary>
    public interface IUiForm
    {
    }
}
