/*
 * Internal exception that passes its message straight to the base Exception.
 */
using System;

namespace ConnectorLib.Exceptions;

internal class InjectFailedException : Exception
{
    public InjectFailedException(string message) : base(message) { }
}
