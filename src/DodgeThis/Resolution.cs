namespace DodgeThis
{
    /// <summary>
    /// Resolution Options Enum
    /// </summary>
    public enum Resolution
    {
        /// <summary>
        /// Values 0 to 3 follow declaration order, smallest to largest.
        /// </summary>
        res640x480, 
        res800x600, 
        res1024x768, 
        res1280x1024
    }
}
