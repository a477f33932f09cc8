/*
 * Version0 proxy options: address, port, username, password and two switches, all plain properties
 * with no encryption markers.
 */
namespace Melvimex.Synctool.Worker.Settings.Migrations.Version0
{
    public class ProxySettings
    {
        public string ProxyAddress { set; get; }

        public string ProxyPassword { set; get; }

        public string ProxyPort { set; get; }

        public string ProxyUsername { set; get; }

        public bool UseAnonymousProxy { set; get; }

        public bool UseProxy { set; get; }
    }
}
