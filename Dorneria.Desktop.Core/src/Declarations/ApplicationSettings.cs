/*
 * Holds the ValneVex base URL and version string as plain settings.
 */
namespace Dorneria.Desktop.Core.Declarations
{
    public class ApplicationSettings
    {
        public string valneVexUrl { get; set; }

        public string version { get; set; }

    }
}
