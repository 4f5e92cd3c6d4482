namespace Fungus
{
    /// <summary>
    /// Controls how the parent flowchart should execute the last called block.
    /// </summary>
    public enum CallMode
    {
        /// <summary> Stop execution of the parent block, run the last called block, then resume execution of the parent block.</summary>
        Stop = 0,
        /// <summary> Continue execution of the parent block. </summary>
        Continue = 1,
        /// <summary> Continue execution of the parent block when the last called block finishes. </summary>
        WaitUntilFinished = 2
    }
}
