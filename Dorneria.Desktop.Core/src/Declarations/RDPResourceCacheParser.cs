/*
 * Pairs a string key with UserHardwareStacks, matching LoginResult's remoteResources entries.
 */
namespace Dorneria.Desktop.Core.Declarations
{
    public class RDPResourceCacheParser
    {
        public string Key { get; set; }
        public UserHardwareStacks Value { get; set; }
    }


}
