/*
 * Command-line options for silent mode, read by CommandLineParser: a profile path and the silent
 * flag are required, and a password for an encrypted profile is optional.
 */
using CommandLine;


namespace Melvimex.Synctool.App.SilentMode
{
    class Options
    {
        [Option('w', "password", Required = false, HelpText = "Enter an optional password to decrypt the profile")]
        public string Password { get; set; }

        [Option('p', "profile", Required = true, HelpText = "Specify the profile file to run")]
        public string Profile { get; set; }

        [Option('s', "silent", Required = true, HelpText = "Use this flag to run the synctool without UI")]
        public bool Silent { get; set; }
    }
}
