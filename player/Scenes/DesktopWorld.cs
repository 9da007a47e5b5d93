// Scene "Desktop": the 3D world behind the windows: the terrain (tagged WORLD) with its flags, the
// camera dolly, the terrain marker and a few physics bodies. None of it sits under the Canvas, so
// pointer events on 3D objects and on windows never reach each other.
using UnityEngine;
using static Player.Build;

namespace Player
{
    public static partial class Scenes
    {
        static partial void DesktopWorld(uiMain main, GameObject canvas)
        {
            // A 200 x 200 m terrain centred on the origin with a low mound in the middle.
            var worldObject = new GameObject("World") { tag = "WORLD" };
            worldObject.transform.position = new Vector3(-100, 0, -100);
            var terrain = worldObject.AddComponent<Terrain>();
            terrain.terrainData.heightmapResolution = 65;
            terrain.terrainData.size = new Vector3(200, 50, 200);
            var heights = new float[65, 65];
            for (int y = 0; y < 65; y++) for (int x = 0; x < 65; x++) heights[y, x] = 0.1f * Mathf.Max(0, 1 - Vector2.Distance(new Vector2(x, y), new Vector2(32, 32)) / 8f);
            terrain.terrainData.SetHeights(0, 0, heights);
            worldObject.AddComponent<TerrainCollider>().terrainData = terrain.terrainData;
            var world = worldObject.AddComponent<uiWorld>();
            world.terrain = worldObject;
            world.main = main;

            GameObject flag = new GameObject("Flag", typeof(MeshFilter), typeof(MeshRenderer), typeof(BoxCollider), typeof(Rigidbody));
            flag.AddComponent<WorldFlag>().world = world;
            world.flagPrefab = Prefab(flag);

            // The dolly flies the camera: its holder snaps to the mount, the camera looks 45 degrees down.
            var dolly = new GameObject("Dolly").AddComponent<DollyController>();
            dolly.transform.position = new Vector3(0, 20, -40);
            dolly.main = main;
            dolly.speedKeyboard = 30; // the arrows: 30 m a second, with Shift 30 degrees of pitch a second
            Transform mount = new GameObject("Mount").transform;
            mount.SetParent(dolly.transform, false);
            Transform orientation = new GameObject("Orientation").transform;
            orientation.SetParent(dolly.transform, false);
            var holder = new GameObject("CameraHolder").AddComponent<PlayerMoveCamera>();
            holder.transform.SetParent(dolly.transform, false);
            holder.cameraPosition = mount;
            var cam = new GameObject("Main Camera", typeof(Camera)) { tag = "MainCamera" };
            cam.transform.SetParent(holder.transform, false);
            cam.transform.localEulerAngles = new Vector3(45, 0, 0);
            var look = cam.AddComponent<PlayerCam>();
            look.main = main;
            look.orientation = orientation;
            look.sensX = look.sensY = 100;

            var marker = new GameObject("Marker", typeof(SphereCollider)).AddComponent<TerrainTouch>();
            marker.goTerrain = worldObject;
            marker.main = main;
            marker.transform.position = new Vector3(0, 5, 0);

            var thrust = Body("Thruster", new Vector3(-30, 3, 20)).AddComponent<Thrust>();
            thrust.thrustTime = 1; thrust.thrustTime2 = 1.5f;
            thrust.force = new Vector3(0, 50, 0); thrust.forcePosition = new Vector3(-30, 3, 20.5f);
            var elevator = Body("Elevator", new Vector3(30, 2, 20)).AddComponent<Elevator>();
            elevator.thrustTime2 = 1;
            elevator.force = new Vector3(0, 300, 0); elevator.forcePosition = new Vector3(30, 1, 20);
            Body("Cube", new Vector3(0, 8, 30)).AddComponent<CubeTest>();
        }

        /// <summary>A unit cube under physics.</summary>
        static GameObject Body(string name, Vector3 at)
        {
            var go = new GameObject(name, typeof(MeshFilter), typeof(MeshRenderer), typeof(BoxCollider), typeof(Rigidbody));
            go.transform.position = at;
            return go;
        }
    }
}
