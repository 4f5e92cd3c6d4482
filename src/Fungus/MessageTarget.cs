namespace Fungus
{
    /// <summary>
    /// Target for messages sent from a SendMessage event handler.
    /// </summary>
    public enum MessageTarget
    {
        /// <summary>
        /// SameFlowchart limits delivery to the sender's own flowchart.
        /// </summary>
        SameFlowchart,
        AllFlowcharts
    }
}
