/*
 * Checks the camera scripts through the example program. Each test resets the engine's shared
 * static state, builds the example scene, feeds commands through Example.Run and asserts on the
 * main camera, the camera's offset from the vehicle, the music and the message text. The helpers
 * are properties, so each read gives the live state after the last command.
 */
using System.IO;
using UnityEngine;
using Xunit;

/// <summary>
/// Each test loads a fresh copy of the example's scene and drives it with the example's commands.
/// </summary>
public class CameraJobTests
{
    static CameraManager Cameras => CameraManager.Instance;
    static Camera Main => Cameras.MainCamera;
    static Transform Vehicle => VehicleManager.Instance.GetActiveVehicle().transform;
    static Vector3 Offset => Main.transform.position - Vehicle.position;
    static AudioSource Music => SoundManager.Instance.Sources[0];
    static UnityEngine.UI.Text Message => IngameMessageManager.Instance.MessageText;

    /// <summary>
    /// xUnit builds a new instance for each test, so this runs before every one; the Instance
    /// fields are cleared because the managers' Awake keeps an Instance that is already set. Each
    /// test gets its own empty temp file, so a saved angle does not carry over.
    /// </summary>
    public CameraJobTests()
    {
        // Unloading the previous scene leaves no behaviours and no singletons behind.
        Engine.Unload();
        CameraManager.Instance = null;
        SoundManager.Instance = null;
        ScreenManager.Instance = null;
        VehicleManager.Instance = null;
        IngameMessageManager.Instance = null;
        PlayerPrefs.FilePath = Path.GetTempFileName();
    }

    static void Run(params string[] Lines)
    {
        foreach (string Line in Lines)
            Assert.DoesNotContain("usage", Example.Run(Line));
    }

    static void Near(float X, float Y, float Z, Vector3 Actual, float Tolerance = 0.05f)
    {
        Assert.True(Vector3.Distance(new Vector3(X, Y, Z), Actual) < Tolerance, $"{Actual.x} {Actual.y} {Actual.z}");
    }

    /// <summary>
    /// LerpAngle from 0 with T of 1 maps a yaw of 0 to 360 into -180 to 180: 330 gives a delta of
    /// 330, which is above 180, so the result is -30.
    /// </summary>
    static float Yaw => Mathf.LerpAngle(0, Main.transform.eulerAngles.y, 1);

    [Fact]
    public void StartUpShowsTheMenuAndRestoresTheSavedAngle()
    {
        // Saved before the scene's first frame, so the angle of 3 asserted below has to come from
        // the saved value.
        PlayerPrefs.SetInt("CameraAngle", 3);
        Example.BuildScene();
        Assert.Equal(CameraManager.CameraMode.Menu, Cameras.CurrentCameraMode);
        Assert.Equal(60.0f, Main.fieldOfView);
        Assert.Equal(0.1f, Main.nearClipPlane);
        Assert.True(Music.isPlaying);
        Assert.Equal(3, Cameras.CameraAngle);
    }

    [Fact]
    public void IngamePausesTheMenuMusicAndMenuResumesIt()
    {
        Example.BuildScene();
        Run("play");
        Assert.True(Music.isPaused);
        Run("menu");
        Assert.True(Music.isPlaying);
    }

    [Fact]
    public void ChaseViewSitsBehindTheHeadingAndSwingsRoundWhenItTurns()
    {
        Example.BuildScene();
        Run("play", "wait 1");
        Near(0, 2.5f, -4.5f, Offset);
        Near(12.53f, 0, 0, Main.transform.eulerAngles);
        // 80 units along +X turn the heading to +X, so the chase offset moves to -X; this check
        // allows a looser tolerance of 0.5.
        Run("drive 0.2 0 400");
        Near(-4.5f, 2.5f, 0, Offset, 0.5f);
    }

    [Fact]
    public void FirstPersonViewSitsOnTheRiderWithHalfTheFOVOffset()
    {
        Example.BuildScene();
        Run("play", "next", "fov 80", "wait 1");
        Near(0, 1.6f, 0.2f, Main.transform.position);
        Assert.Equal(0.01f, Main.nearClipPlane);
        Assert.Equal((int)Cameras.FirstPersonLayerMask, Main.cullingMask);
        // 70 is halfway between the starting 60 and the requested 80.
        Assert.Equal(70.0f, Main.fieldOfView, 3);
    }

    [Fact]
    public void SideFarAndCinematicViewsKeepTheirOffsets()
    {
        Example.BuildScene();
        Run("play", "angle 2", "wait 100");
        Near(-1.5f, 2, -1.5f, Offset);
        Run("angle 3", "wait 300");
        Near(0, 8, -15, Offset);
        Run("angle 4", "wait 200");
        Near(0, 10, -15, Offset);
    }

    [Fact]
    public void NextSkipsTheSideViewAndShowsAndSavesEachAngle()
    {
        Example.BuildScene();
        Run("play");
        // Indexed by angle; index 2 is never checked because next goes from 1 straight to 3, and
        // after 4 it wraps to 0.
        string[] Names = { "Full View Camera", "1st Person Camera", "", "Far View Camera", "Cinematic Chase Camera" };
        foreach (int Angle in new[] { 1, 3, 4, 0 })
        {
            Run("next");
            Assert.Equal(Angle, Cameras.CameraAngle);
            Assert.Equal(Names[Angle], Message.text);
            Assert.Equal(Angle, PlayerPrefs.GetInt("CameraAngle"));
        }
        Cameras.SetCameraAngle(4);
        Assert.Equal(4, Cameras.CameraAngle);
        Assert.Equal(4, PlayerPrefs.GetInt("CameraAngle"));
    }

    [Fact]
    public void ManualControlClampsThenTheAngleReturnsToAutomatic()
    {
        Example.BuildScene();
        // The asserts pin the limits: zoom ends at 20 for +100 and at -2 for -100, and height ends
        // at 5 for -100 and at -2 for +100.
        Run("play", "wait 90", "zoom 100", "height -100", "look 1", "wait 60");
        Assert.Equal(20, Cameras.ManualZoomChange);
        Assert.Equal(5, Cameras.ManualHeightChange);
        Assert.True(Yaw < -30);
        Run("zoom -100", "height 100");
        Assert.Equal(-2, Cameras.ManualZoomChange);
        Assert.Equal(-2, Cameras.ManualHeightChange);
        // 600 frames are ten seconds: the yaw comes back to the heading while the zoom stays at
        // -2.
        Run("wait 600");
        Assert.True(System.Math.Abs(Yaw) < 1);
        Assert.Equal(-2, Cameras.ManualZoomChange);
        Run("reset");
        Assert.Equal(0, Cameras.ManualZoomChange + Cameras.ManualHeightChange);
    }

    [Fact]
    public void ViewSettingsSetFarClipAndSkyboxScale()
    {
        Example.BuildScene();
        Run("far 500", "sky 3");
        Assert.Equal(500, Main.farClipPlane);
        Near(3, 3, 3, Cameras.SkyboxTransform.localScale);
    }

    [Fact]
    public void OverlayShowsOnlyBelowTheWaterWhileIngame()
    {
        Example.BuildScene();
        Run("play", "water 10", "wait 1");
        Assert.True(Cameras.UnderwaterUIOverlay.activeSelf);
        Run("water -10", "wait 1");
        Assert.False(Cameras.UnderwaterUIOverlay.activeSelf);
        Run("menu", "water 10", "wait 1");
        Assert.False(Cameras.UnderwaterUIOverlay.activeSelf);
    }

    [Fact]
    public void TeleportKeepsTheOffsetAndHoldsWhileTheVehicleIsFar()
    {
        Example.BuildScene();
        Run("play", "wait 90", "teleport 1000 0 300", "wait 5");
        Near(0, 2.5f, -4.5f, Offset);
        // Called without moving the vehicle, so the camera is then expected to stay where it is
        // for five frames.
        Cameras.SeamlessTeleport(new Vector3(100, 0, 0));
        Vector3 Held = Main.transform.position;
        Run("wait 5");
        Near(Held.x, Held.y, Held.z, Main.transform.position);
    }

    [Fact]
    public void SpawnHeadingHoldsAboutASecondAndOnlySkidsEndSkidOverrides()
    {
        Example.BuildScene();
        // Spawn 0 faces +X. After a grip with no skid and 70 frames (about 1.2 s) of driving along
        // +Z, the offset still sits behind +X; 300 more frames bring it behind +Z.
        Run("play 0", "grip", "drive 0 0.1 70");
        Near(-4.5f, 2.5f, 0, Offset);
        Run("drive 0 0.1 300");
        Near(0, 2.5f, -4.5f, Offset, 0.5f);
        // skid 1 0 overrides the velocity with +X, which moves the offset to -X after one frame.
        Run("skid 1 0", "wait 1");
        Near(-4.5f, 2.5f, 0, Offset);
        Run("grip", "drive 0 0.1 300");
        Near(0, 2.5f, -4.5f, Offset, 0.5f);
    }

    [Fact]
    public void MessagesHideAfterTheirTimeAndReplaceOnlyWhenAsked()
    {
        Example.BuildScene();
        // B is dropped because A is still showing and replacing was not asked for; C then replaces
        // A.
        IngameMessageManager.Instance.ShowMessage("A", 1.0f, 0.2f, true);
        IngameMessageManager.Instance.ShowMessage("B", 1.0f, 0.2f, false);
        Assert.Equal("A", Message.text);
        IngameMessageManager.Instance.ShowMessage("C", 1.0f, 0.2f, true);
        // After 54 frames TimeLeft is 1 - 0.9 = 0.1, so alpha is 0.1 / 0.2 = 0.5; seven more
        // frames take it below 0 and hide the text.
        Run("wait 54");
        Assert.Equal("C", Message.text);
        Assert.InRange(Message.color.a, 0.01f, 0.99f);
        Run("wait 7");
        Assert.False(Message.gameObject.activeSelf);
    }
}
