/*
 * Builds the PowerShell Exchange connection and command objects for a source. The connection class
 * is chosen by the configured login method: multi-factor user logins and certificate logins each
 * get their own class, while on-premise logins and any other value fall back to the on-premise
 * connection.
 */
using Melvimex.Synctool.Worker.Infrastructure;

namespace Melvimex.Synctool.Worker.Source.DataLoader.Exchange
{
    class ExchangeFactories : FactoryBase, ISourceFactory<IPowershellExchangeConnection>, ISourceFactory<IPowershellExchangeCommands>
    {
        public IPowershellExchangeConnection Create(Settings.Current.SourceSettings source, Settings.Current.SyncSettings settings)
        {
            switch (source.ExchangeSettings.ExchangeLoginMethod)
            {
                case Settings.Current.EExchangeLoginMethod.O365MfaUser:
                    return new PowershellExchangeConnectionO365MFA(source, settings, _factories);
                case Settings.Current.EExchangeLoginMethod.O365Certificate:
                    return new PowershellExchangeConnectionO365Certificate(source, settings, _factories);

                case Settings.Current.EExchangeLoginMethod.OnPremiseUser:
                default:
                    return new PowershellExchangeConnectionOnPremise(source, settings, _factories);
            }
        }

        /// <summary>
        /// As an explicit interface implementation, this is reachable only through the
        /// ISourceFactory&lt;IPowershellExchangeCommands&gt; interface.
        /// </summary>
        IPowershellExchangeCommands ISourceFactory<IPowershellExchangeCommands>.Create(Settings.Current.SourceSettings source, Settings.Current.SyncSettings settings)
        {
            return new PowershellExchangeCommands(source, settings, _factories);
        }

    }
}
