using System;

namespace ConnectorLib
{
    /// <summary>
    /// Groups writes to a connector until it is disposed.
    /// </summary>
    public interface IBatchWriteContext : IDisposable { }

    /// <summary>
    /// A batch write context that does nothing.
    /// </summary>
    public class NullContext : IBatchWriteContext
    {
        public void Dispose() { }
    }

    public interface IBatchContext8 { }

    public interface IBatchContext16 { }

    public interface IBatchContext32 { }

    public interface IBatchContext64 { }
}
