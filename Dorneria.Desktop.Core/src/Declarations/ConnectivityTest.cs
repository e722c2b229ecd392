namespace Dorneria.Desktop.Core.Declarations
{
    /// <summary>
    /// Outcome of a connectivity check, with free-text notes alongside the result.
    /// </summary>
    public class ConnectivityTest
    {
        public string result { get; set; } // "passed test", "warning test" or "failed test"
        public string notes { get; set; }
    }
}
