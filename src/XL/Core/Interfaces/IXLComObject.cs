/*
 * Declares a disposable contract that reports a name, a null state and a disposed state.
 */
using System;

namespace XL.Core.Interfaces
{
    public interface IXLComObject : IDisposable
    {
        string Name { get; }

        bool IsNull { get; }

        bool IsDisposed { get; }
    }

}
