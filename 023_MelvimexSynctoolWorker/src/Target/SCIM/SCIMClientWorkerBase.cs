/*
 * Base for workers that talk to the SCIM service: the constructor takes an IMelvimexScimClient
 * from the factory registry, which is null when client creation failed. IsValid reports whether a
 * client is present, and Dispose releases it and nulls the field, so a second call does nothing.
 */
using System;
using Melvimex.Synctool.Worker.Settings.Current;
using Melvimex.Synctool.Worker.Infrastructure;

namespace Melvimex.Synctool.Worker.Target.SCIM
{
    internal class SCIMClientWorkerBase : WorkerBase, IDisposable
    {
        #region Public Constructors

        public SCIMClientWorkerBase(SyncSettings settings, TypeRegistery factories) : base(settings, factories)
        {
            _scimClient = _factories.Create<Target.SCIM.IMelvimexScimClient>(settings);
        }

        #endregion Public Constructors

        #region Public Methods

        public void Dispose()
        {
            if (_scimClient != null)
            {
                _scimClient.Dispose();
                _scimClient = null;
            }
        }

        #endregion Public Methods

        #region Public Properties

        public bool IsValid => _scimClient != null;

        #endregion Public Properties

        #region Protected Fields

        protected IMelvimexScimClient _scimClient;

        #endregion Protected Fields
    }
}
