namespace vallera.system
{
    /// <summary>
    /// States of an HRTransactionWS; 0 is left for an unset, invalid status.
    /// </summary>
    public class HRTransactionStatus
    {
        public const int open = 1;
        public const int closed = 2;
    }
}
