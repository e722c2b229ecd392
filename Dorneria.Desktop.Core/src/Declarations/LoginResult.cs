using System.Collections.Generic;

namespace Dorneria.Desktop.Core.Declarations
{
    /// <summary>
    /// This is the model that will return the login results from the
    /// logon entry point
    /// </summary>
    public class LoginResult
    {
        /// <summary>
        /// Intantiate the List of RemoteResources that will be
        /// used to build the option of stacks and resources to
        /// enable user RDP access
        /// </summary>
        public LoginResult()
        {
            // Created here so callers can add resources without a null check, and an empty list
            // means no resources.
            remoteResources = new List<KeyValuePair<string, UserHardwareStacks>>();
        }
        /// <summary>
        /// This will indicate if the login attempt was a success or not
        /// </summary>
        public bool success { get; set; }
        /// <summary>
        /// Marks a result that came from cache rather than from a fresh login request.
        /// </summary>
        public bool cacheResult { get; set; }
        public string authenticationMessage { get; set; }

        /// <summary>
        /// Used to capture an exception if the request failed
        /// </summary>
        public string errorMessage { get; set; }

        /// <summary>
        /// Set when the user's resources come from more than one collection.
        /// </summary>
        public bool bIsMultipleCollections { get; set; }

        /// <summary>
        /// This will be the list of all RemoteResources the user has access to
        /// from the stacks they are assigned to
        /// </summary>
        public List<KeyValuePair<string, UserHardwareStacks>> remoteResources { get; set; }
    }
}
