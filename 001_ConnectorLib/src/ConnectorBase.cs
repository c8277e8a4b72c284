using System;

namespace ConnectorLib
{
    /// <summary>
    /// Base of the connectors. Dispose does nothing here; a connector that holds a resource
    /// overrides it.
    /// </summary>
    public abstract class ConnectorBase : IDisposable
    {
        public virtual void Dispose() { }
    }
}
