namespace ZigBeeOp
{
    public enum emRegisterStatus
    {
        UNREGISTER
    }

    /// <summary>
    /// Saved with the Options; nothing reads it yet.
    /// </summary>
    public enum emProfile
    {
        Default
    }
}
