namespace Fungus
{
    /// <summary>
    /// Type of key press event.
    /// </summary>
    public enum KeyPressType
    {
        /// <summary>
        /// Triggers the block when the player presses the specified key.
        /// </summary>
        KeyDown,
        
        /// <summary>
        /// Triggers the block when the player releases the specified key.
        /// </summary>
        KeyUp,
        /// <summary>
        /// Triggers the block when the specified key is held down and auto-repeats like when a key is held down in a text box.
        /// </summary>
        KeyRepeat
    }
}
