namespace Dorneria.Desktop.Core.Declarations
{
    /// <summary>
    /// Class to store the active user session information
    /// for the Login window and evrariaClient dashbaord
    /// </summary>
    public class SessionSettings
    {
        /// <summary>
        /// Is this a ThinClient version of the evrariaClient
        /// </summary>
        public bool isThinClient { get; set; }

        /// <summary>
        /// Is the user logged in
        /// </summary>
        public bool isLoggedIn { get; set; }

        /// <summary>
        /// The user Name
        /// </summary>
        public string userName { get; set; }

        /// <summary>
        /// The skin to be used for the Login and dashboard
        /// </summary>
        public string skin { get; set; }
    }
}
