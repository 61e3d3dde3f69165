/*
 * Builds a scene of engine objects and script components, then reads command lines from standard
 * input, turns each into calls on the camera manager or moves of the vehicle, and prints a status
 * line after each. BuildScene has to run before Run or Status, because Spawns and Vehicle are set
 * there and the managers in src fill their Instance fields in Awake, which first runs in the
 * Engine.Frame that ends BuildScene. The drive and wait commands advance the engine by FrameTime
 * once per frame, so 60 frames make one second of Time.deltaTime.
 */
using System;
using System.Globalization;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Does the engine's part for the scripts in src/: builds the scene that the editor would hold,
/// runs frames and takes typed commands that call the scripts' public calls.
/// </summary>
public static class Example
{
    public const float FrameTime = 1.0f / 60.0f;
    /// <summary>
    /// Returned for an unknown first word or a missing or unparsable argument; the tests look for
    /// its word usage to spot a rejected command.
    /// </summary>
    const string Usage = "usage: play [N] | menu | drive X Z N | wait N | next | angle A | look D | zoom D | height D | reset | fov F | far D | sky S | water H | teleport X Y Z | skid X Z | grip";

    static SpawnPositions Spawns;
    /// <summary>
    /// Root of the only vehicle; its two camera points are its children, so they follow it when
    /// play, drive or teleport move it.
    /// </summary>
    static Transform Vehicle;
    static CameraManager Cameras => CameraManager.Instance;

    public static void Main()
    {
        BuildScene();
        Console.WriteLine(Status());
        for (string Line; (Line = Console.ReadLine()) != null;)
            Console.WriteLine(Run(Line));
    }

    public static void BuildScene()
    {
        GameObject CameraObject = new GameObject();
        CameraManager Manager = new GameObject().AddComponent<CameraManager>();
        Manager.MainCamera = CameraObject.AddComponent<Camera>();
        // The main camera counts as in water while its y is below this height, -5 at start; the
        // water command changes it.
        CameraObject.AddComponent<WaterDetectionHandler>().WaterSurfaceHeight = -5.0f;
        Manager.UnderwaterUIOverlay = new GameObject();
        Manager.UnderwaterUIOverlay.SetActive(false);
        Manager.SkyboxTransform = new GameObject().transform;
        Manager.FirstPersonLayerMask = 1 << 8;
        Manager.ThirdPersonLayerMask = 1 << 9;

        SoundManager Sounds = new GameObject().AddComponent<SoundManager>();
        Sounds.Sources = new[] { Sounds.gameObject.AddComponent<AudioSource>() };
        new GameObject().AddComponent<ScreenManager>();
        // MessageText is assigned before the first frame because IngameMessageManager.Awake hides
        // it and would fail on null.
        new GameObject().AddComponent<IngameMessageManager>().MessageText = new GameObject().AddComponent<Text>();

        Vehicle = new GameObject().transform;
        Vehicle.gameObject.AddComponent<Rigidbody>();
        VehicleData Data = Vehicle.gameObject.AddComponent<VehicleData>();
        // The vehicle still stands at the origin unturned here, so these world positions are also
        // the points' offsets from it: the rider's eye is 1.6 up and 0.2 forward.
        Data.Camera1stPersonTransform_Bike = Point(0, 1.6f, 0.2f, 0, Vehicle);
        Data.Camera3rdPersonTransform = Point(0, 1, 0, 0, Vehicle);
        new GameObject().AddComponent<VehicleManager>().ActiveVehicle = Data;

        Spawns = new SpawnPositions();
        Spawns.FreeplaySpawns.Add(Point(0, 0, 0, 0));
        // Mission spawn 0 stands at x 100, z 50 facing +X (yaw 90); spawn 1 stands at x -80, z 200
        // facing -Z.
        Spawns.MissionSpawns.Add(new SpawnModePositions { MissionSpawn = { Point(100, 0, 50, 90) } });
        Spawns.MissionSpawns.Add(new SpawnModePositions { MissionSpawn = { Point(-80, 0, 200, 180) } });
        // Runs Awake on every behaviour made above, then Start, so the singletons are set when
        // this returns.
        Engine.Frame(FrameTime);
    }

    /// <summary>
    /// SetParent runs before the position is set, so X, Y and Z are world coordinates, and Heading
    /// is a yaw in degrees from +Z toward +X.
    /// </summary>
    static Transform Point(float X, float Y, float Z, float Heading, Transform Parent = null)
    {
        Transform Made = new GameObject().transform;
        Made.SetParent(Parent);
        Made.position = new Vector3(X, Y, Z);
        Made.rotation = Quaternion.Euler(0, Heading, 0);
        return Made;
    }

    /// <summary>
    /// Runs one command line and returns the status line, or the usage line.
    /// </summary>
    public static string Run(string Line)
    {
        // RemoveEmptyEntries drops repeated spaces; a blank line leaves no words, and Words[0]
        // then throws IndexOutOfRangeException, which is caught below as usage.
        string[] Words = Line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
        // Invariant culture reads 0.2 with a dot on every locale; a missing word throws
        // IndexOutOfRangeException.
        float Number(int Index) => float.Parse(Words[Index], CultureInfo.InvariantCulture);
        try
        {
            switch (Words[0])
            {
                case "play":
                    // Without an index the freeplay spawn is used; play 1 takes the second
                    // mission's spawn, and an index past the list throws
                    // ArgumentOutOfRangeException.
                    Play(Words.Length > 1 ? Spawns.MissionSpawns[int.Parse(Words[1])].MissionSpawn[0] : Spawns.FreeplaySpawns[0]);
                    break;
                case "menu":
                    ScreenManager.Instance.ActiveScreen = ScreenManager.Screen.Menu;
                    Cameras.SetCameraMode(CameraManager.CameraMode.Menu);
                    break;
                case "drive":
                    // drive X Z N moves the vehicle by (X, 0, Z) each frame for N frames: drive
                    // 0.2 0 400 goes 80 units along +X and ends facing +X.
                    Drive(new Vector3(Number(1), 0, Number(2)), int.Parse(Words[3]));
                    break;
                case "wait":
                    Drive(Vector3.zero, int.Parse(Words[1]));
                    break;
                case "next":
                    Cameras.NextCameraAngle();
                    break;
                case "angle":
                    Cameras.CameraAngle = int.Parse(Words[1]);
                    break;
                case "look":
                    Cameras.MoveAngleDelta(Number(1));
                    break;
                case "zoom":
                    Cameras.MoveZoomDelta(Number(1));
                    break;
                case "height":
                    Cameras.MoveHeightDelta(Number(1));
                    break;
                case "reset":
                    Cameras.ResetManualCameraMovement(true);
                    break;
                case "fov":
                    Cameras.SetCameraFOV(Number(1));
                    break;
                case "far":
                    Cameras.SetCameraFarViewDistance(Number(1));
                    break;
                case "sky":
                    Cameras.SetSkyboxScale(Vector3.one * Number(1));
                    break;
                case "water":
                    Cameras.MainCameraWaterDetectionHandler.WaterSurfaceHeight = Number(1);
                    break;
                case "teleport":
                    Vector3 Movement = new Vector3(Number(1), Number(2), Number(3));
                    Vehicle.position += Movement;
                    Cameras.SeamlessTeleport(Movement);
                    break;
                case "skid":
                    Cameras.EnableOverrideVelocity(new Vector3(Number(1), 0, Number(2)), true);
                    break;
                case "grip":
                    Cameras.DisableOverrideVelocity(true);
                    break;
                default:
                    return Usage;
            }
        }
        catch (Exception Error) when (Error is FormatException || Error is IndexOutOfRangeException || Error is ArgumentOutOfRangeException)
        {
            return Usage;
        }
        return Status();
    }

    /// <summary>
    /// The vehicle is put on the spawn before SetInitialCamera gets it, so that call sees the
    /// spawn's position and heading.
    /// </summary>
    static void Play(Transform Spawn)
    {
        ScreenManager.Instance.ActiveScreen = ScreenManager.Screen.Ingame;
        Cameras.SetCameraMode(CameraManager.CameraMode.Ingame);
        Cameras.SetFollowTarget(Vehicle.GetComponent<Rigidbody>());
        Vehicle.position = Spawn.position;
        Vehicle.rotation = Spawn.rotation;
        Cameras.SetCameraAngle(Cameras.CameraAngle);
        Cameras.SetInitialCamera(Vehicle);
    }

    // Moves the vehicle by Step each frame, facing its motion.
    static void Drive(Vector3 Step, int Frames)
    {
        for (int Frame = 0; Frame < Frames; Frame++)
        {
            Vehicle.position += Step;
            // A zero step keeps the last heading; LookRotation of a zero vector would turn the
            // vehicle to face +Z.
            if (Step.magnitude > 0)
                Vehicle.rotation = Quaternion.LookRotation(Step);
            Engine.Frame(FrameTime);
        }
    }

    static string Status()
    {
        Camera Main = Cameras.MainCamera;
        AudioSource Music = SoundManager.Instance.Sources[(int)SoundManager.SoundList.MenuMusic];
        Text Message = IngameMessageManager.Instance.MessageText;
        return string.Format(CultureInfo.InvariantCulture,
            "{0} angle {1} camera {2:0.00} {3:0.00} {4:0.00} yaw {5:0.0} pitch {6:0.0} vehicle {7:0.00} {8:0.00} {9:0.00} fov {10:0.0} near {11:0.00} far {12:0.0} mask {13} overlay {14} sky {15:0.0} music {16}{17}",
            Cameras.CurrentCameraMode, Cameras.CameraAngle, Main.transform.position.x, Main.transform.position.y, Main.transform.position.z,
            Main.transform.eulerAngles.y, Main.transform.eulerAngles.x, Vehicle.position.x, Vehicle.position.y, Vehicle.position.z,
            Main.fieldOfView, Main.nearClipPlane, Main.farClipPlane, Main.cullingMask, Cameras.UnderwaterUIOverlay.activeSelf ? "on" : "off",
            Cameras.SkyboxTransform.localScale.x, Music.isPlaying ? "playing" : Music.isPaused ? "paused" : "stopped",
            Message.gameObject.activeSelf ? " message " + Message.text : "");
    }
}
