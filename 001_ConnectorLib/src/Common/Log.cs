using System;

namespace ConnectorLib.Common;

/// <summary>
/// Represents a generic logger type
/// </summary>
public interface ILogger
{
    /// <summary>
    /// Log low priority information
    /// </summary>
    void Info(string msg);

    /// <summary>
    /// Log low priority debug information
    /// </summary>
    void Debug(string msg);

    /// <summary>
    /// Log meaningful information
    /// </summary>
    void Message(string msg);

    /// <summary>
    /// Log a warning
    /// </summary>
    void Warning(string msg);

    /// <summary>
    /// Log an error
    /// </summary>
    void Error(string msg);

    /// <summary>
    /// Log an exception
    /// </summary>
    void Exception(Exception e, string msg);
}

/// <summary>
/// Logging helper with support for multiple log levels and single/multiple recievers of logged messages
/// </summary>
public static class Log
{
    /// <summary>
    /// Log mechanism
    /// If <see cref="Log.Logger"/> is assigned, it will be used to <see cref="Log.Info(string)"/>, <see cref="Log.Warning(string)"/>, and <see cref="Log.Error(string)"/>
    /// </summary>
    public static ILogger Logger { get; set; }

    /// <summary>
    /// Every call is a no-op while Logger is null, so logging before a logger is assigned is
    /// silently dropped.
    /// </summary>
    public static void Info(string msg)
    {
        Logger?.Info(msg);
    }

    /// <summary>
    /// Tokens fill {0}, {1}... in msg; a placeholder index beyond the token count throws
    /// FormatException, e.g. "{1}" with one token.
    /// </summary>
    public static void Info(string msg, params string[] tokens)
    {
        Info(string.Format(msg, tokens));
    }

    public static void Debug(string msg)
    {
        Logger?.Debug(msg);
    }

    public static void Debug(string msg, params string[] tokens)
    {
        Debug(string.Format(msg, tokens));
    }

    public static void Message(string msg)
    {
        Logger?.Message(msg);
    }

    public static void Message(string msg, params string[] tokens)
    {
        Message(string.Format(msg, tokens));
    }

    public static void Warning(string msg)
    {
        Logger?.Warning(msg);
    }

    public static void Warning(string msg, params string[] tokens)
    {
        Warning(string.Format(msg, tokens));
    }

    public static void Error(string msg)
    {
        Logger?.Error(msg);
    }

    public static void Error(string msg, params string[] tokens)
    {
        Error(string.Format(msg, tokens));
    }

    /// <summary>
    /// Routed to the exception channel of the logger, not to Error, so the exception object reaches
    /// the receiver.
    /// </summary>
    public static void Error(Exception e, string msg, params string[] tokens)
    {
        Exception(e, msg, tokens);
    }

    public static void Exception(Exception e, string msg)
    {
        Logger?.Exception(e, msg);
    }

    /// <summary>
    /// The message is formatted first, so the logger receives the finished text and never the raw
    /// tokens.
    /// </summary>
    public static void Exception(Exception e, string msg, params string[] tokens)
    {
        Exception(e, string.Format(msg, tokens));
    }
}
