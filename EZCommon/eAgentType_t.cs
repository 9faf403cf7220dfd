namespace EZCommon
{
    /// <summary>The kind of agent of an order (Agents.iAgentType).</summary>
    public enum eAgentType_t
    {
        Other = 0,
        Corporate = 1,
        eAgentType_Full = 2
    }
}
