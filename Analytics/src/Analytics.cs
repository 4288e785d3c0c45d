/*
 * Forwards log text and exceptions to Sentry through static wrappers, each tied to a fixed
 * severity level. Every wrapper discards any exception thrown during capture, so logging never
 * fails the calling code.
 */
using System;
using Sentry;

namespace Analytics
{
    public class Analytics
    {
        /// <summary>
        /// The body is empty, so calling this sets nothing up.
        /// </summary>
        public static void Init()
        {
        }

        public static void LogDebug(string message)
        {
            // The empty catch drops any SDK error, so a failed capture reaches the caller as a
            // silent no-op.
            try
            {
                SentrySdk.CaptureMessage(message, SentryLevel.Debug);
            }
            catch { }
        }

        public static void LogInfo(string message)
        {
            try
            {
                SentrySdk.CaptureMessage(message, SentryLevel.Info);
            }
            catch { }
        }

        public static void LogWarning(string message)
        {
            try
            {
                SentrySdk.CaptureMessage(message, SentryLevel.Warning);
            }
            catch { }
        }

        public static void LogError(string message)
        {
            try
            {
                SentrySdk.CaptureMessage(message, SentryLevel.Error);
            }
            catch { }
        }

        public static void LogFatal(string message)
        {
            try
            {
                SentrySdk.CaptureMessage(message, SentryLevel.Fatal);
            }
            catch { }
        }

        public static void LogException(Exception ex)
        {
            try
            {
                // Only the exception is sent here; the overload below attaches a caller message.
                SentrySdk.CaptureException(ex);
            }
            catch { }
        }

        public static void LogException(Exception ex, string message)
        {
            try
            {
                // The event is built by hand so the exception and the message travel as one event
                // rather than two captures.
                var sentryEvent = new SentryEvent(ex)
                {
                    Message = new SentryMessage
                    {
                        Message = message
                    }
                };
                SentrySdk.CaptureEvent(sentryEvent);
            }
            catch { }
        }
    }
}
