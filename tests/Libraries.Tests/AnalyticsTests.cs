/*
 * Checks that the Analytics wrapper passes warnings and exceptions on to the Sentry SDK. InitSdk
 * sets the SDK up so that nothing leaves the process and every event is collected in a list. The
 * test then calls the wrapper and inspects that list. Close must run afterwards so the next test
 * starts with no live SDK.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using Sentry;
using Sentry.Extensibility;
using Sentry.Protocol.Envelopes;
using Xunit;

namespace Libraries.Tests
{
    public class AnalyticsTests
    {
        private class NoTransport : ITransport
        {
            public Task SendEnvelopeAsync(Envelope envelope, CancellationToken cancellationToken = default) => Task.CompletedTask;
        }

        private static List<SentryEvent> InitSdk()
        {
            var seen = new List<SentryEvent>();
            SentrySdk.Init(o =>
            {
                o.Dsn = "https://key@localhost/1";
                o.Transport = new NoTransport();
                o.AutoSessionTracking = false;
                // Returning null drops the event once it has been recorded. The lock guards the
                // list in case the SDK calls back on another thread.
                o.SetBeforeSend(e => { lock (seen) seen.Add(e); return null; });
            });
            return seen;
        }

        [Fact]
        public void MessageAndExceptionReachTheSdk()
        {
            var seen = InitSdk();
            try
            {
                Analytics.Analytics.LogWarning("порт занят");
                Analytics.Analytics.LogException(new InvalidOperationException("boom"), "при чтении");

                // The count is checked straight after the calls, so this relies on BeforeSend
                // running before each Log call returns.
                Assert.Equal(2, seen.Count);
                Assert.Equal("порт занят", seen[0].Message.Message);
                Assert.Equal(SentryLevel.Warning, seen[0].Level);
                Assert.Equal("при чтении", seen[1].Message.Message);
                Assert.Equal("boom", seen[1].Exception.Message);
            }
            finally
            {
                SentrySdk.Close();
            }
        }
    }
}
