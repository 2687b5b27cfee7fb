/*
 * Tests the network service's internet check and its tracking of requests against a local HTTP
 * server, advancing the game one frame at a time. WithServer starts the server, points the
 * service's test address list at it, boots the game with a freshly built service and runs the test
 * body. It then puts the list back even if the body throws, and the using block disposes the
 * server last. FramesUntil polls between frames so that replies coming in off the game's thread
 * can land before an assertion reads the result.
 */
using System.Collections.Generic;
using UnityEngine;
using Xunit;

namespace NeverAlone.Tests
{
    public class ConnectionTests
    {
        // Runs frames until the condition holds, at most two seconds of them.
        static bool FramesUntil(System.Func<bool> condition)
        {
            // The condition is read before each of up to 100 frames. A condition that already
            // holds returns true with no frame run.
            for (int i = 0; i < 100 && !condition(); ++i)
            {
                Boot.Frames(1);
                // Each sleep gives the server time to answer between frames.
                System.Threading.Thread.Sleep(5);
            }
            // The result is the condition read once more after the loop, so only a condition still
            // false after the last frame gives false.
            return condition();
        }

        // Starts the game with the connection test pointed at a server of the test's own.
        static void WithServer(System.Action<LocalServer> test)
        {
            // The static list is saved so the finally block can restore it for the other tests.
            string[] urls = NeverAlone.DefaultNetworkServiceImpl.TEST_URLS;
            using (LocalServer server = new LocalServer())
            {
                try
                {
                    // The reply body does not matter here; the tests only count requests and watch
                    // the reports.
                    server.Serve("/", System.Text.Encoding.ASCII.GetBytes("ok"));
                    // The list is replaced before the game boots and the service is rebuilt below.
                    NeverAlone.DefaultNetworkServiceImpl.TEST_URLS = new[] { server.Address };
                    Boot.Start();
                    MenuPrefabs.FreshNetworkService();
                    Boot.Frames(2);
                    test(server);
                }
                finally
                {
                    // Restored in finally so a failed assertion cannot leave the next test aimed
                    // at a disposed server.
                    NeverAlone.DefaultNetworkServiceImpl.TEST_URLS = urls;
                }
            }
        }

        [Fact]
        public void TheConnectionIsTestedWithARequestAtMostOnceASecondAndReported()
        {
            WithServer(server =>
            {
                int reports = 0;
                // Counts every ConnectionStatusUpdated event raised from here on.
                NeverAlone.NetworkService.ConnectionStatusUpdated += () => ++reports;

                NeverAlone.NetworkService.TestInternetConnection(null);
                // The first check sends one request and reports once, when the answer arrives some
                // frames later.
                Assert.True(FramesUntil(() => reports == 1));
                Assert.True(NeverAlone.NetworkService.hasInternetConnection);
                Assert.Equal(1, server.Requests);

                // Within the second a test only reports again; after it, it asks again.
                NeverAlone.NetworkService.TestInternetConnection(null);
                // No frame runs between the call and this assertion, so a repeat within the second
                // must report synchronously, giving two reports and still one request.
                Assert.Equal(2, reports);
                Assert.Equal(1, server.Requests);
                // Fifty frames carry the game clock past the one-second window, so the next call
                // sends a second request.
                Boot.Frames(50);
                NeverAlone.NetworkService.TestInternetConnection(null);
                Assert.True(FramesUntil(() => reports == 3));
                Assert.Equal(2, server.Requests);

                // With the server gone the test fails, and a waiting caller hears so.
                server.Dispose();
                bool? answer = null;
                // The callback receives the outcome; answer stays null until it runs.
                NeverAlone.NetworkService.TestInternetConnection(ok => answer = ok);
                Assert.True(FramesUntil(() => answer.HasValue));
                Assert.False(answer.Value);
                Assert.False(NeverAlone.NetworkService.hasInternetConnection);
            });
        }

        [Fact]
        public void TrackedRequestsAreCountedUntilTheyEndOrTimeOut()
        {
            WithServer(server =>
            {
                NeverAlone.NetworkService.TestInternetConnection(null);
                // Requests are tracked only after a check has succeeded.
                Assert.True(FramesUntil(() => NeverAlone.NetworkService.hasInternetConnection));
                var statuses = new List<string>();
                NeverAlone.NetworkService.RequestStatusUpdated += r => statuses.Add(r.requestId + " " + r.status);
                // "done" gets a ten-second timeout and "slow" a half-second one.
                NeverAlone.NetworkRequest done = NeverAlone.NetworkService.TrackRequest("done", 10f);
                NeverAlone.NetworkRequest slow = NeverAlone.NetworkService.TrackRequest("slow", 0.5f);
                Assert.Equal(2, NeverAlone.NetworkService.GetRequestStatusSummary().countInProgress);

                // Succeeding removes "done" at once and leaves only "slow" active.
                done.Succeeded();
                Assert.Single(NeverAlone.NetworkService.activeRequests);
                // Progress puts the deadline back; without more, the request times out.
                Boot.Frames(20);
                // The progress update, twenty frames in, restarts the half-second countdown.
                slow.UpdateProgress(0.5f);
                Boot.Frames(20);
                Assert.Equal(NeverAlone.NetworkRequestStatus.IN_PROGRESS, slow.status);
                // Thirty frames after the progress update the timeout has passed, so "slow" fails
                // and leaves the active list.
                Boot.Frames(10);
                Assert.Equal(NeverAlone.NetworkRequestStatus.FAILED, slow.status);
                Assert.Empty(NeverAlone.NetworkService.activeRequests);
                // Each tracked request reports IN_PROGRESS when created, then its final state, in
                // the order things happened.
                Assert.Equal(new[] { "done IN_PROGRESS", "slow IN_PROGRESS", "done SUCCEEDED", "slow FAILED" }, statuses);
            });
        }
    }
}
