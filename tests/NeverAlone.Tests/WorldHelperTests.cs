/*
 * Tests three world helpers: a reverb trigger that moves its zone with the listener inside a box,
 * the point-of-interest registry together with timed destruction, and the zone layout graph's
 * save, load and delete. Each test boots the game, builds its objects directly and steps frames or
 * simulated time. It then checks positions, list contents or IDs.
 */
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using Xunit;

namespace NeverAlone.Tests
{
    public class WorldHelperTests
    {
        [Fact]
        public void ACavesReverbStaysOnTheListenerInsideIt()
        {
            Boot.Start();
            GameObject listener = new GameObject("Ears");
            listener.AddComponent<AudioListener>();
            AudioReverbZone reverb = Engine.CreatePrefab("CaveReverb").AddComponent<AudioReverbZone>();
            reverb.maxDistance = 15f;
            // A cave 40 wide: the zone's middle may go 5 from the centre, so it reaches the walls.
            Engine.Build(() =>
            {
                GameObject cave = new GameObject("Cave");
                cave.AddComponent<BoxCollider>().size = new Vector3(40f, 40f, 40f);
                MenuPrefabs.Set(cave.AddComponent<MIVIRO.AudioReverbTrigger>(), "m_audioReverbZonePf", reverb);
            });
            AudioReverbZone zone = Object.FindObjectOfType<AudioReverbZone>();

            listener.transform.position = new Vector3(3f, -2f, 0f);
            Boot.Frames(1);
            // At (3, -2, 0) the listener is within 5 of the centre, so the zone follows it
            // exactly.
            Assert.Equal(new Vector3(3f, -2f, 0f), zone.transform.position);
            listener.transform.position = new Vector3(30f, 0f, 0f);
            Boot.Frames(1);
            // At x = 30 the listener is past the limit of 20 − 15 = 5, so the zone's x is clamped
            // to 5 while y and z stay at 0.
            Assert.Equal(new Vector3(5f, 0f, 0f), zone.transform.position);
            WorldScene.NoExceptions();
        }

        [Fact]
        public void APointOfInterestIsKnownWhileItLivesAndADelayedDestroyWaitsItsDelay()
        {
            Boot.Start();
            PointOfInterest view = new GameObject("Vista").AddComponent<PointOfInterest>();
            DestroyObjectWithDelay smoke = new GameObject("Smoke").AddComponent<DestroyObjectWithDelay>();
            smoke.m_delay = 0.5f;
            Boot.Frames(1);
            // The list is read once by reflection and the reference is kept, so the later
            // assertions see the registry's live contents.
            var points = WorldScene.Get<List<PointOfInterest>>(Game.Acquire<PointOfInterestSystem>(), "m_points");
            Assert.Equal(new[] { view }, points);

            Object.Destroy(view.gameObject);
            // After 0.4 s the destroyed point is gone from the list, but the smoke's 0.5 s delay
            // has not run out.
            Engine.Run(0.4f, Boot.Dt);
            Assert.Empty(points);
            Assert.True(smoke != null);
            // Another 0.2 s takes the smoke past its 0.5 s delay, and it is destroyed.
            Engine.Run(0.2f, Boot.Dt);
            Assert.True(smoke == null);
        }

        [Fact]
        public void TheZoneGraphSavesAndLoadsAndForgetsADeletedZone()
        {
            Boot.Start();
            // The chapters' zones and the connectors between them, from the data files.
            ZoneDefList zones = new ZoneDefList(FilePaths.ZoneDefsFilename);
            ZoneConnectorDefList connectors = new ZoneConnectorDefList(FilePaths.ZoneConnectorFilename);
            Assert.Equal("Chapter2", ((ZoneDef)zones.FindByID(2)).Mapname);
            Assert.Equal(1, zones.FindDefaultZone());
            Assert.Equal(2, ((ZoneConnectorDef)connectors.FindByID(2)).ZoneID);

            ZoneLayout layout = new ZoneLayout();
            // The third node has no zone ID set. The link strings show that the IDs are expected
            // to be 0, 1 and 2.
            ZoneNode one = layout.CreateZone(), two = layout.CreateZone(), three = layout.CreateZone();
            one.ZoneID = WorldScene.Chapter1Zone;
            two.ZoneID = 2;
            layout.AttachNodes(one.ID, two.ID);
            layout.AttachNodes(two.ID, three.ID);
            string file = Path.Combine(Application.persistentDataPath, "zonelayout.txt");
            layout.SerializeToDisk(file);

            ZoneLayout loaded = new ZoneLayout(file);
            ZoneNode node;
            Assert.True(loaded.GetNodeByZoneID(2, out node));
            Assert.Equal(two.ID, node.ID);
            Assert.Equal(new[] { "0-1", "1-2" }, Links(loaded));

            loaded.GetNode(two.ID, out node);
            // Deleting the middle node removes both of its links. The next node gets ID 3, so an
            // ID freed by the delete is not handed out again.
            loaded.DeleteNode(node);
            Assert.Empty(Links(loaded));
            Assert.Equal(3, loaded.CreateZone().ID);
        }

        /// <summary>
        /// Writes each connection as "low-high" and sorts the list, so the comparison ignores which
        /// end a connection stores first and the order in which the layout lists them.
        /// </summary>
        static List<string> Links(ZoneLayout layout)
        {
            List<ZoneConnection> connections;
            layout.GatherConnectionList(out connections);
            var links = new List<string>();
            foreach (ZoneConnection c in connections)
                links.Add(Mathf.Min(c.id, c.id2) + "-" + Mathf.Max(c.id, c.id2));
            links.Sort();
            return links;
        }
    }
}
