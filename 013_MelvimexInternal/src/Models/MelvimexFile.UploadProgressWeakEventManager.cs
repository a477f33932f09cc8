/*
 * Passes upload-progress events to listeners through the WPF WeakEventManager pattern, so a file
 * does not keep its listeners alive. One manager is looked up or registered through
 * GetCurrentManager and SetCurrentManager. It subscribes to a file's OnUploadProgressChanged when
 * weak handlers are added for that file and forwards each event with DeliverEvent.
 */
using System;
using System.Windows;
using Melvimex.Common.Model;
using Melvimex.Common.Model.Contracts;

namespace Melvimex.Internal.Models;

public sealed partial class MelvimexFile
{
    private class UploadProgressWeakEventManager : WeakEventManager
    {
        /// <summary>
        /// Creates and registers the manager on first use; later calls get the same registered
        /// instance.
        /// </summary>
        private static UploadProgressWeakEventManager CurrentManager
        {
            get {
                var managerType = typeof(UploadProgressWeakEventManager);
                var manager = (UploadProgressWeakEventManager)GetCurrentManager(managerType);
                if (manager == null)
                {
                    manager = new UploadProgressWeakEventManager();
                    SetCurrentManager(managerType, manager);
                }
                return manager;
            }
        }

        private UploadProgressWeakEventManager()
        {
        }

        /// <summary>
        /// A null source or handler throws before the manager is touched.
        /// </summary>
        public static void AddHandler(
            IMelvimexBase source,
            EventHandler<UploadProgressEventArgs> handler)
        {
            if (source == null)
            {
                throw new ArgumentNullException(nameof(source));
            }
            if (handler == null)
            {
                throw new ArgumentNullException(nameof(handler));
            }

            CurrentManager.ProtectedAddHandler(source, handler);
        }

        public static void RemoveHandler(
            IMelvimexBase source,
            EventHandler<UploadProgressEventArgs> handler)
        {
            if (source == null)
            {
                throw new ArgumentNullException(nameof(source));
            }
            if (handler == null)
            {
                throw new ArgumentNullException(nameof(handler));
            }

            CurrentManager.ProtectedRemoveHandler(source, handler);
        }

        /// <summary>
        /// A typed listener list so EventHandler&lt;UploadProgressEventArgs&gt; handlers can be
        /// stored and called.
        /// </summary>
        protected override ListenerList NewListenerList()
        {
            return new ListenerList<UploadProgressEventArgs>();
        }

        protected override void StartListening(object source)
        {
            // Hooks the file's progress event; StopListening removes the same handler.
            IMelvimexFile typedSource = (IMelvimexFile)source;
            typedSource.OnUploadProgressChanged += OnPropertyChanged;
        }

        protected override void StopListening(object source)
        {
            IMelvimexFile typedSource = (IMelvimexFile)source;
            typedSource.OnUploadProgressChanged -= OnPropertyChanged;
        }

        private void OnPropertyChanged(object sender, UploadProgressEventArgs e)
        {
            DeliverEvent(sender, e);
        }
    }
}
