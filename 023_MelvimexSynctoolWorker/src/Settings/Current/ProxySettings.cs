/*
 * Holds the proxy address, port, username and password plus the UseProxy and UseAnonymousProxy
 * switches. The address and password carry the encryption and template-removal markers.
 */
namespace Melvimex.Synctool.Worker.Settings.Current
{
    public class ProxySettings
    {
        [TemplateRemove]
        [Encryptable(Version = 2)]
        public string ProxyAddress { set; get; }

        [Encryptable]
        [TemplateRemove]
        public string ProxyPassword { set; get; }

        public string ProxyPort { set; get; }

        public string ProxyUsername { set; get; }

        public bool UseAnonymousProxy { set; get; }

        public bool UseProxy { set; get; }
    }
}
