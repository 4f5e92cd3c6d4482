namespace Fungus
{
    /// <summary>
    /// Describes the execusion state of a block.
    /// </summary>
    public enum ExecutionState
    {
        /// <summary> Block has no commands to execute. </summary>
        Idle,
        /// <summary> Block is currently executing commands. </summary>
        Executing
    }
}
