namespace Prirador.Licensing
{
    /// <summary>
    /// State of a product license.
    /// </summary>
    internal enum LicenseStatusType
    {
        /// <summary>
        /// Error is zero, so a default or uninitialised status reads as Error.
        /// </summary>
        Error = 0,
        Trial = 1,
        Locked = 2,
        Unlocked = 3,
        Activated = 4
    }
}
