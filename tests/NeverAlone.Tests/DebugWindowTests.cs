/*
 * Tests the in-game debug drawing and tools, reading what was drawn from GUI.Controls, which lists
 * each control's kind, text and rect. Console variables turn debug windows on and off, a UIListBox
 * draws its rows and wraps its selection, and the collider visualisers add coloured child objects.
 * The video test component downloads a file from a loopback TCP server into the cache and plays it
 * from there. The server runs on its own thread and waits on an event, so the test can see the
 * download in progress before the reply is sent.
 */
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using UnityEngine;
using Xunit;

namespace NeverAlone.Tests
{
    public class DebugWindowTests
    {
        static bool Drawn(string text)
        {
            // True if any control drawn in the last frame has exactly this text.
            return GUI.Controls.Any(c => c.Text == text);
        }

        // Draws a list box each frame, as a debug window would hold one.
        class ListWindow : MonoBehaviour
        {
            /// <summary>
            /// The list box's area starts at (10, 10) and is 200 wide, which the drawn rects below
            /// are measured against.
            /// </summary>
            public UIListBox List = new UIListBox(new Rect(10f, 10f, 200f, 100f));

            void OnGUI()
            {
                List.Draw();
            }
        }

        [Fact]
        public void TheDebugWindowsDrawWhenTheirConsoleVariablesAreSet()
        {
            Pages.ToTitle();
            DebugConsole console = Game.Acquire<DebugConsole>();
            Assert.False(Drawn("JobManager"));
            Assert.False(Drawn("Event Log"));
            Assert.False(Drawn("SessionMgr"));

            // Queued commands take effect on a later frame, so two frames run before anything is
            // checked.
            console.QueueCommand("jobmanagergui 1");
            console.QueueCommand("logevents 1");
            console.QueueCommand("showevents 1");
            console.QueueCommand("session_debug 1");
            console.QueueCommand("in_debug 1");
            Boot.Frames(2);
            Assert.True(Drawn("JobManager"));
            Assert.True(Drawn("Event Log"));
            Assert.True(Drawn("Event Name"));
            Assert.True(Drawn("SessionMgr"));
            Assert.True(Drawn("User count: 1"));
            // Only the end of the line is fixed; the text before the ID is not checked.
            Assert.Contains(GUI.Controls, c => c.Text.EndsWith("MasterJoystick ID: 1"));

            // Clearing one variable hides only its own window.
            console.QueueCommand("session_debug 0");
            Boot.Frames(2);
            Assert.False(Drawn("SessionMgr"));
        }

        [Fact]
        public void AListBoxDrawsItsSelectionBoxedAndItsSelectionWrapsBothWays()
        {
            Boot.Start();
            ListWindow window = new GameObject("ListWindow").AddComponent<ListWindow>();
            UIListBox list = window.List;
            // With no entries, the selection text is "No Entries" and incrementing stays at 0.
            Assert.Equal("No Entries", list.GetSelectionString());
            Assert.Equal(0, list.IncrementSelection());
            // The first two entries carry user data 13 and 14; the third has none.
            list.AddString("Prelude", 13);
            list.AddString("Chapter 2", 14);
            list.AddString("Chapter 3");
            // From 0, decrementing wraps to the last index, 2, and incrementing wraps from 2 back
            // to 0.
            Assert.Equal(2, list.DecrementSelection());
            Assert.Equal(0, list.IncrementSelection());
            Assert.Equal(1, list.IncrementSelection());
            Assert.Equal(14, list.GetSelectionUserData());
            Boot.Frames(1);
            // The selected row is drawn as a Box and the others as Labels; textures are left out
            // of the comparison.
            Assert.Equal(new[] { "Label:Prelude", "Box:Chapter 2", "Label:Chapter 3" }, GUI.Controls.Where(c => c.Kind != "Texture").Select(c => c.Kind + ":" + c.Text));
            // The second row lies at y = 10 + 20 = 30, with rows 20 high, and the box is inset one
            // unit each side: x = 10 + 1 and width = 200 − 2.
            Assert.Equal(new Rect(11f, 30f, 198f, 20f), GUI.Controls.Single(c => c.Kind == "Box").Rect);
        }

        [Fact]
        public void TheColliderVisualisersBuildTheirShapes()
        {
            Boot.Start();
            Boot.Frames(1);
            GameObject box = new GameObject("Volume");
            box.transform.position = new Vector3(3f, 0f, 0f);
            BoxCollider collider = box.AddComponent<BoxCollider>();
            collider.size = new Vector3(2f, 4f, 6f);
            collider.center = new Vector3(0f, 2f, 0f);
            // The collider's center is offset by (0, 2, 0), which the visual must copy.
            box.AddComponent<BoxColliderRenderer>();

            GameObject beacon = new GameObject("Beacon");
            beacon.AddComponent<BoxCollider>().size = new Vector3(1f, 1f, 1f);
            BeaconTriggerRenderer beaconRenderer = beacon.AddComponent<BeaconTriggerRenderer>();
            // The beacon renderer is handed the beacon it draws.
            beaconRenderer.Beacon = beacon.AddComponent<BeaconTrigger>();

            // A mesh of two triangles.
            GameObject ground = new GameObject("Ground");
            Mesh mesh = new Mesh();
            mesh.vertices = new[] { Vector3.zero, Vector3.right, Vector3.forward, new Vector3(1f, 0f, 1f) };
            // Two triangles, (0, 2, 1) and (1, 2, 3), over the four corners of a unit square.
            mesh.triangles = new[] { 0, 2, 1, 1, 2, 3 };
            ground.AddComponent<MeshCollider>().sharedMesh = mesh;
            MeshColliderRenderer meshRenderer = ground.AddComponent<MeshColliderRenderer>();
            Boot.Frames(2);

            Transform cube = box.transform.Find("BoxCollider_visual");
            // The visual cube is scaled to the collider size and placed at its center, in local
            // space.
            Assert.Equal(new Vector3(2f, 4f, 6f), cube.localScale);
            Assert.Equal(new Vector3(0f, 2f, 0f), cube.localPosition);
            // The visual has no collider of its own, so it adds nothing to physics.
            Assert.Null(cube.GetComponent<Collider>());
            Assert.Equal(Color.red, cube.GetComponent<Renderer>().material.color);

            Transform light = beacon.transform.Find("BeaconTrigger_visual");
            Assert.Equal(new Color(1f, 0f, 0f, 0.5f), light.GetComponent<Renderer>().material.GetColor("_TintColor"));
            Assert.Null(light.GetComponent<Collider>());

            Transform visual = ground.transform.Find("MeshCollider_visual");
            Mesh shown = visual.GetComponent<MeshFilter>().mesh;
            // Six vertices means each triangle gets its own three vertices, none shared.
            Assert.Equal(6, shown.vertices.Length);
            // Vertex 1 is the first triangle's second index, 2, which is Vector3.forward lifted by
            // 0.001.
            Assert.Equal(new Vector3(0f, 0.001f, 1f), shown.vertices[1]);
            Assert.Equal(new[] { Color.red, Color.red, Color.red }, shown.colors.Take(3));
            // The second triangle is a darker red, 0.75, so neighbouring faces stay apart.
            Assert.Equal(new Color(0.75f, 0f, 0f, 1f), shown.colors[3]);
            meshRenderer.enabled = false;
            Boot.Frames(1);
            // Disabling the renderer removes its visual child.
            Assert.Null(ground.transform.Find("MeshCollider_visual"));
        }

        [Fact]
        public void TheVideoTestDownloadsTheVideoFromItsAddressThenPlaysItFromTheCache()
        {
            // The video's server, on this machine.
            TcpListener server = new TcpListener(IPAddress.Loopback, 0);
            server.Start();
            int port = ((IPEndPoint)server.LocalEndpoint).Port;
            // A fixed short body, compared byte for byte with the cached file at the end.
            byte[] video = new byte[] { 0, 0, 0, 24, 102, 116, 121, 112 };
            string asked = null;
            // It answers once the test has seen the download under way.
            ManualResetEventSlim answer = new ManualResetEventSlim();
            Thread serving = new Thread(() =>
            {
                try
                {
                    using (TcpClient client = server.AcceptTcpClient())
                    using (NetworkStream stream = client.GetStream())
                    {
                        StreamReader reader = new StreamReader(stream);
                        asked = reader.ReadLine();
                        // The request headers are skipped up to the blank line that ends them.
                        while (!string.IsNullOrEmpty(reader.ReadLine())) { }
                        // The reply waits for the signal (up to five seconds), so the download is
                        // still running when the progress line is checked.
                        answer.Wait(5000);
                        // Content-Length and Connection: close let the client know when the body
                        // is complete.
                        byte[] head = System.Text.Encoding.ASCII.GetBytes("HTTP/1.1 200 OK\r\nContent-Length: " + video.Length + "\r\nConnection: close\r\n\r\n");
                        stream.Write(head, 0, head.Length);
                        stream.Write(video, 0, video.Length);
                    }
                }
                catch (SocketException)
                {
                    // Stopped with no request.
                }
            });
            serving.Start();
            try
            {
                Boot.Start();
                NeverAlone.Test.PlayDownloadedVideoMobile test = new GameObject("VideoTest").AddComponent<NeverAlone.Test.PlayDownloadedVideoMobile>();
                // The address ends in a slash, and the component appends the file name to it.
                test.m_videoAddress = "http://127.0.0.1:" + port + "/neveralone/videos/";
                Boot.Frames(1);
                Assert.Equal(new[] { "PLAY FROM CACHE", "PLAY FROM DOCS", "STREAM FROM WEB", "DOWNLOAD THEN PLAY" }, GUI.Controls.Where(c => c.Kind != "Texture").Select(c => c.Text));
                GUI.Click("DOWNLOAD THEN PLAY");
                Boot.Frames(2);
                // While downloading, the progress line is the last control drawn.
                Assert.StartsWith("Progress: ", GUI.Controls.Last().Text);
                answer.Set();
                // SpinUntil steps the engine itself, without sleeping, until a movie plays or five
                // seconds pass.
                Assert.True(SpinWait.SpinUntil(() =>
                {
                    Engine.Step(Boot.Dt);
                    return Handheld.Movies.Count > 0;
                }, 5000));
                Assert.Equal("GET /neveralone/videos/video.mp4 HTTP/1.1", asked);
                string file = Application.temporaryCachePath + "/video.mp4";
                // The movie plays from the cache copy under temporaryCachePath, given as a file
                // URL.
                Assert.Equal("file://" + file, Handheld.Movies[0].path);
                Assert.Equal(video, File.ReadAllBytes(file));
                Boot.Frames(1);
                // Once playing, the progress line is gone and the last button is drawn last again.
                Assert.Equal("DOWNLOAD THEN PLAY", GUI.Controls.Last().Text);

                GUI.Click("STREAM FROM WEB");
                Boot.Frames(2);
                // Streaming plays straight from the web address, with no download.
                Assert.Equal(test.m_videoAddress + "video.mp4", Handheld.Movies[1].path);
            }
            finally
            {
                // Stopping the listener first frees the thread if no request ever came; Join then
                // waits up to five seconds for it.
                server.Stop();
                serving.Join(5000);
            }
        }
    }
}
