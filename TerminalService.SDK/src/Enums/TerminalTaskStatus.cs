namespace TerminalService.SDK.Enums
{
    /// <summary>
    /// Members keep their default numbering, so Created is 3 even though a task would normally be
    /// created first; add new members at the end to keep existing values.
    /// </summary>
    public enum TerminalTaskStatus
    {
        /// <summary>
        /// Is in process
        /// </summary>
        InProcess,

        /// <summary>
        /// Success status
        /// </summary>
        Success,

        /// <summary>
        /// Failed status
        /// </summary>
        Failed,

        /// <summary>
        /// Created status.
        /// </summary>
        Created,
    }
}
