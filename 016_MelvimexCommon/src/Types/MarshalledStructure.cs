namespace Melvimex.Common.Types
{
    #region References
    using System;
    using System.Collections.Generic;
    using System.Runtime.InteropServices;
    using Model;
    #endregion

    /// <summary>
    /// Simple marshalling wire
    /// </summary>
    /// <typeparam name="T"></typeparam>
    internal class MarshalledStructure<T> : Marshalled where T : struct
    {
        /// <summary>
        /// The encapsulated structure in a managed context
        /// </summary>
        public T Data = new T();

        /// <summary>
        /// List of all pointers we've allocated for this structure so we can clean up after ourselves
        /// </summary>
        private readonly HashSet<IntPtr> _pointers = new HashSet<IntPtr>();

        /// <summary>
        /// Creates a new Marshalled structure wrapper
        /// </summary>
        /// <param name="disposer">The cleanup context</param>
        public MarshalledStructure(CompositeDisposable disposer) : base(disposer)
        {
        }

        /// <inheritdoc />
        public override void Dispose()
        {
            // Each block from GetPointer lives until this point, so native code may keep using it
            // for the whole lifetime of this instance.
            foreach (IntPtr ptr in _pointers)
            {
                // Clean up, otherwise we have a memory leak.
                if (ptr != IntPtr.Zero)
                {
                    try
                    {
                        // DestroyStructure releases memory that StructureToPtr allocated for
                        // reference fields such as strings. It must run before the block itself is
                        // freed.
                        Marshal.DestroyStructure(ptr, typeof(T));
                        Marshal.FreeHGlobal(ptr);
                    }
                    catch (Exception ex)
                    {
                        MelvimexCore.Get<Interfaces.ILogger>()?.LogException(ex);
                    }
                }
            }
        }

        /// <summary>
        /// Returns a pointer that can be used to send the structure to native APIs.
        /// Do note that we cache all returned pointers during the lifetime of this instance.
        /// </summary>
        /// <returns>A pointer that points to a marshalled structure.</returns>
        public IntPtr GetPointer()
        {
            // It starts at IntPtr.Zero so a failed allocation returns IntPtr.Zero, which callers
            // must check for.
            IntPtr lpTarget = IntPtr.Zero;
            // Every call allocates a new block holding a snapshot of Data. Later changes to Data,
            // or native writes to the block, are not carried across.
            try
            {
                // Reserve memory for the target.
                lpTarget = Marshal.AllocHGlobal(Marshal.SizeOf(typeof(T)));

                // Write the managed structure to the unmanaged memory.
                Marshal.StructureToPtr(Data, lpTarget, false);

                // Cache the pointer to clean it up at the end.
                _pointers.Add(lpTarget);

            }
            catch (Exception ex)
            {
                MelvimexCore.Get<Interfaces.ILogger>()?.LogException(ex);
                if (lpTarget != IntPtr.Zero && !_pointers.Contains(lpTarget))
                {
                    Marshal.FreeHGlobal(lpTarget);
                }
                lpTarget = IntPtr.Zero;
            }
            // The structure's unmanaged size, from Marshal.SizeOf, is what gets allocated.
            return lpTarget;
        }
    }
}
