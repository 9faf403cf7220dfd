namespace EZCommon
{
    /// <summary>The program's open screens under the name CSettings.Init makes them by: the token's list of screens (EZMisc.CForms).</summary>
    public class FormsCollection : EZMisc.CForms
    {
    }
}
