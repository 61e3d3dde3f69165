/*
 * Singleton camera controller: Awake starts it in Menu mode, and SetCameraMode pauses or resumes
 * the menu music as play begins or ends. In Ingame mode, FixedUpdate places the camera according
 * to CameraAngle. Angle 1 copies the bike's first-person mount. The other angles call
 * UpdateIngameCam, which turns the follow target's measured horizontal velocity into a smoothed
 * heading and places the camera behind or beside it. Update toggles the underwater overlay and
 * counts down the manual-control timer. SetCameraAngle applies each angle's clip plane, FOV and
 * culling mask, and saves the choice to PlayerPrefs, which Start reads back.
 */
using System.Collections;
using UnityEngine;

public class CameraManager : MonoBehaviour
{
    /// <summary>
    /// Awake keeps the first instance assigned; a later CameraManager leaves this pointing at the
    /// earlier one.
    /// </summary>
    public static CameraManager Instance;
    public WaterDetectionHandler MainCameraWaterDetectionHandler { get; set; }

    public Camera MainCamera;
    public GameObject UnderwaterUIOverlay;
    public Transform SkyboxTransform;
    public LayerMask FirstPersonLayerMask;
    public LayerMask ThirdPersonLayerMask;
    private bool HasCameraAngleBeenChangedThisSession;

    /// <summary>
    /// 0 is the chase view, 1 first person, 3 far view and 4 cinematic chase; SetCameraAngle moves
    /// 2 on to 3 and resets values outside 0 to 4 to 0.
    /// </summary>
    public int CameraAngle = 0;

    /// <summary>
    /// Yaw in degrees derived from LastVelocity; it holds its last value while the target moves
    /// slower than 1 unit per second.
    /// </summary>
    private float LastTargetAngle = 0.0f;
    /// <summary>
    /// FOV last passed to SetCameraFOV; UpdateFOV applies either this or a value halfway between it
    /// and 60.
    /// </summary>
    private float ActiveFOVFull = 60.0f;
    public float WaitTimeForAutoControl = 5.0f;
    public float ManualZoomChange = 0.0f;
    public float ManualHeightChange = 0.0f;
    private float ManualAngleChange = 0.0f;
    /// <summary>
    /// Seconds left before ManualAngleChange stops being applied; each Move*Delta call refills it
    /// to WaitTimeForAutoControl.
    /// </summary>
    private float ManualControlTimer = 0.0f;

    public float LerpSpeed = 10.0f;
    private bool UnderwaterEffectActive = false;

    /// <summary>
    /// Target position (plus offset) from the previous UpdateIngameCam call; velocity is measured
    /// as the displacement from here.
    /// </summary>
    Vector3 LastPosition = Vector3.zero;
    Vector3 LastVelocity = Vector3.zero;

    private bool IsHalfFOVMode = false;
    private Rigidbody ActiveFollowTarget;

    /// <summary>
    /// While UseVelocityOverride is set, this replaces the measured displacement and is divided by
    /// the frame time like one.
    /// </summary>
    private Vector3 VelocityOverride = Vector3.zero;
    private bool UseVelocityOverride = false;
    bool HasBeenTeleported = false;
    private float LookChangePercent = 0.0f;
    bool VeloFromTireSkid = false;

    /// <summary>
    /// Previous height and distance, which angle 0 eases from; SetCameraAngle seeds them so a new
    /// view starts from a set offset.
    /// </summary>
    private float LastWantedHeightAdjustment = 0.0f;
    private float LastFPDistance = 0.0f;

    public enum CameraMode
    {
        Menu,
        Cutscene,
        Ingame
    }


    private CameraMode currentCameraMode;
    public CameraMode CurrentCameraMode
    {
        get { return currentCameraMode; }
        set { currentCameraMode = value; }
    }

    void Awake()
    {
        Instance = Instance == null ? this : Instance;
        // Update reads IsInWater every frame, so MainCamera must carry this component.
        MainCameraWaterDetectionHandler = MainCamera.GetComponent<WaterDetectionHandler>();
        SetCameraMode(CameraMode.Menu);
        
    }
    void Start()
    {
        if(SoundManager.Instance != null)
        {
            SoundManager.Instance.PlaySound(SoundManager.SoundList.MenuMusic, 1.0f, 1.0f, true);
        }
        
        // Only the number is restored here; near plane, FOV and culling mask keep their current
        // values until SetCameraAngle runs.
        if (PlayerPrefs.HasKey("CameraAngle"))
        {
            CameraAngle = PlayerPrefs.GetInt("CameraAngle");
        }
    }

    public void SetCameraFarViewDistance(float WantedDistance)
    {
        MainCamera.farClipPlane = WantedDistance;
    }
    
    public void SetSkyboxScale(Vector3 WantedScale)
    {
        SkyboxTransform.localScale = WantedScale;
    }

    public void SetCameraFOV(float Amount)
    {
        ActiveFOVFull = Amount;
        MainCamera.fieldOfView = Amount;
        // Overrides the raw value just set by reapplying the current half mode.
        UpdateFOV(IsHalfFOVMode);
    }

    public void UpdateFOV(bool UseHalfed)
    {
        float OffsetFOV = ActiveFOVFull - 60.0f;
        IsHalfFOVMode = UseHalfed;
        // For example, ActiveFOVFull 90 gives 90 in full mode and 60 + 30 × 0.5 = 75 in half mode;
        // 40 halved gives 50.
        MainCamera.fieldOfView = 60.0f + (OffsetFOV * (UseHalfed ? 0.5f : 1.0f));
    }


    public void SetCameraMode(CameraMode RequestedMode)
    {
        CurrentCameraMode = RequestedMode;

        MainCamera.nearClipPlane = 0.1f;
        // Clearing half mode first means later SetCameraFOV calls also use the full value until an
        // angle change switches it back.
        UpdateFOV(false);
        SetCameraFOV(60.0f);
        
        switch (RequestedMode)
        {
            case CameraMode.Menu:
                if (SoundManager.Instance != null)
                {
                    SoundManager.Instance.UnPauseSound(SoundManager.SoundList.MenuMusic);
                }
                break;
            case CameraMode.Ingame:
                if (SoundManager.Instance != null)
                {
                    SoundManager.Instance.PauseSound(SoundManager.SoundList.MenuMusic);
                }
                break;
            default:
                break;
        }
    }

    void Update()
    {
        // Outside gameplay screens, neither the underwater overlay nor the manual-control
        // countdown is updated; FixedUpdate has no such check.
        if (!ScreenManager.Instance.IsIngame())
            return;

        switch (CurrentCameraMode)
        {
            case CameraMode.Menu:
                break;
            case CameraMode.Cutscene:
                break;
            case CameraMode.Ingame:
                switch (CameraAngle)
                {
                    case 0:
                        break;
                    // Angle 1 is placed here as well as in FixedUpdate, so the view follows the
                    // bike mount at render rate too.
                    case 1:

                        MainCamera.transform.position = VehicleManager.Instance.GetActiveVehicle().Camera1stPersonTransform_Bike.position;
                        MainCamera.transform.rotation = Quaternion.Lerp(MainCamera.transform.rotation, VehicleManager.Instance.GetActiveVehicle().Camera1stPersonTransform_Bike.rotation, 8.0f * Time.deltaTime);
                        break;
                    default:
                        break;
                }

                break;
            default:
                break;
        }


        // SetUnderwaterEffects touches the overlay only when the state actually changes.
        if (MainCameraWaterDetectionHandler.IsInWater)
        {
            SetUnderwaterEffects(true);
        }
        else
        {
            SetUnderwaterEffects(false);
        }


        if (ManualControlTimer > 0)
        {
            // Unscaled time keeps the countdown running when Time.timeScale is 0.
            ManualControlTimer -= Time.unscaledDeltaTime;

            if (ManualControlTimer <= 0)
            {
                // Without the user flag this clears only the orbit angle; manual zoom and height
                // stay in effect.
                ResetManualCameraMovement();
            }
        }
    }

    void FixedUpdate()
    {

        switch (CurrentCameraMode)
        {
            case CameraMode.Menu:
                break;
            case CameraMode.Cutscene:
                break;
            case CameraMode.Ingame:
                switch (CameraAngle)
                {
                    case 0:
                    case 2:
                    case 3:
                        // LerpValue 1 makes the rotation snap to its look target, and smoothing is
                        // turned off entirely while a velocity override is active.
                        UpdateIngameCam(MainCamera.transform, ActiveFollowTarget, Vector3.zero, 1.0f, !UseVelocityOverride);
                        break;
                    case 1:
                        MainCamera.transform.position = VehicleManager.Instance.GetActiveVehicle().Camera1stPersonTransform_Bike.position;
                        MainCamera.transform.rotation = Quaternion.Lerp(MainCamera.transform.rotation, VehicleManager.Instance.GetActiveVehicle().Camera1stPersonTransform_Bike.rotation, 8.0f * Time.deltaTime);
                        
                        break;
                    case 4:
                        // A LerpValue of 8 × deltaTime slows both the position and the rotation
                        // easing for the cinematic view.
                        UpdateIngameCam(MainCamera.transform, ActiveFollowTarget, Vector3.zero, 8.0f * Time.deltaTime);
                        break;
                    default:
                        break;
                }
                break;
            default:
                break;
        }
    }

    public void MoveAngleDelta(float Delta)
    {
        // With Delta 1 and deltaTime 0.02, 57 degrees are subtracted; the angle itself has no
        // clamp.
        ManualAngleChange -= (Delta * 2850) * Time.deltaTime;
        ManualControlTimer = WaitTimeForAutoControl;
    }
    public void MoveZoomDelta(float Delta)
    {
        ManualZoomChange += (Delta * 170) * Time.deltaTime;
        // Added to the base distance of 4.5, this limits the angle-0 distance to between 2.5 and
        // 24.5.
        ManualZoomChange = Mathf.Clamp(ManualZoomChange, -2, 20);
        ManualControlTimer = WaitTimeForAutoControl;
    }
    public void MoveHeightDelta(float Delta)
    {
        ManualHeightChange -= (Delta * 180) * Time.deltaTime;
        ManualHeightChange = Mathf.Clamp(ManualHeightChange, -2, 5);
        ManualControlTimer = WaitTimeForAutoControl;
    }

    /// <summary>
    /// Passing true also drops manual zoom and height, returning the camera fully to its automatic
    /// placement.
    /// </summary>
    public void ResetManualCameraMovement(bool UserControlled = false)
    {
        ManualControlTimer = 0;
        ManualAngleChange = 0;

        if(UserControlled)
        {
            ManualZoomChange = 0;
            ManualHeightChange = 0;
        }
    }

    public void SetUnderwaterEffects(bool Active)
    {
        if (UnderwaterEffectActive != Active)
        {
            UnderwaterUIOverlay.SetActive(Active);
            UnderwaterEffectActive = Active;
        }
    }

    public void SeamlessTeleport(Vector3 Movement)
    {
        // Shifting LastPosition by the same amount keeps the measured velocity from spiking when
        // the target jumps.
        LastPosition += Movement;

        MainCamera.transform.position += Movement;
        HasBeenTeleported = true;
    }

    /// <summary>
    /// Needs SetFollowTarget to have run first, otherwise UpdateIngameCam returns at its null
    /// check. The vehicle's forward vector, divided by the frame time, is well above 1 unit per
    /// second, so the heading lines up with the vehicle and DoLerp false snaps to it.
    /// </summary>
    public void SetInitialCamera(Transform VehicleTransform)
    {
        EnableOverrideVelocity(VehicleTransform.forward, false);
        StartCoroutine(WaitToDisableVelocityOverride());
        UpdateIngameCam(MainCamera.transform, ActiveFollowTarget, Vector3.zero, 1.0f, false);
    }
    IEnumerator WaitToDisableVelocityOverride()
    {
        // Waits one frame, then 1.25 seconds of scaled time, before returning to measured
        // velocity.
        yield return null;
        yield return new WaitForSeconds(1.25f);
        DisableOverrideVelocity();
    }

    public void EnableOverrideVelocity(Vector3 WantedVelocity, bool TireSkid = false)
    {
        UseVelocityOverride = true;
        VelocityOverride = WantedVelocity;
        VeloFromTireSkid = TireSkid;
    }

    public void DisableOverrideVelocity(bool TireSkid = false)
    {
        // A tire-skid release clears only an override that tire skid set; a plain call clears any
        // override.
        if (!TireSkid || (TireSkid && VeloFromTireSkid))
        {
            UseVelocityOverride = false;
        }
    }


   

    public void UpdateIngameCam(Transform self, Rigidbody target, Vector3 targetOffset, float LerpValue = 1.0f, bool DoLerp = true)
    {
        if (target == null) return;
        Vector3 _targetVelocity = Vector3.zero;
        VehicleData vehicle = VehicleManager.Instance.GetActiveVehicle();

        if(!UseVelocityOverride)
        {
            // Units per second moved since the previous call.
            _targetVelocity = ((target.position + targetOffset) - LastPosition) / Time.unscaledDeltaTime;
        } else
        {
            _targetVelocity = (VelocityOverride / Time.unscaledDeltaTime);
        }

        // After SeamlessTeleport, the camera is left where it is while the target is still 50 or
        // more units from the shifted LastPosition.
        if(HasBeenTeleported)
        {
            if (Vector3.Distance(target.position, LastPosition) >= 50.0f)
                return;
            else
                HasBeenTeleported = false;
        }

        LastPosition = target.position + targetOffset;
        // Only horizontal movement sets the heading, so climbs and falls do not turn the camera.
        _targetVelocity.y = 0;

        // Below 1 unit per second the heading is kept, which stops the camera swinging around a
        // stopped target.
        if (_targetVelocity.magnitude > 1.0f)
        {
            LastVelocity = DoLerp ? Vector3.Lerp(LastVelocity, _targetVelocity, (UseVelocityOverride ? 25.0f : 5.0f) * Time.unscaledDeltaTime) : _targetVelocity;
            // For example, velocity (1, 0, 1) gives 45 degrees and (0, 0, -1) gives 180.
            LastTargetAngle = (Mathf.Atan2(LastVelocity.x, LastVelocity.z) * 180 / Mathf.PI);
        }



        float VerticalPosition = target.position.y + targetOffset.y;
        float WantedHeightAddition = 0.0f;

        switch (CameraAngle)
        {
            case 0:
                WantedHeightAddition = 2.5f;
                break;
            case 2:
                WantedHeightAddition = 2.0f;
                break;
            case 3:
                WantedHeightAddition = 8.0f;
                break;
            case 4:
                WantedHeightAddition = 10.0f;
                break;
        }

        WantedHeightAddition += ManualHeightChange;
        // Only angle 0 eases its height, by a fraction of deltaTime per call, starting from the
        // value SetCameraAngle seeded.
        if (CameraAngle == 0)
            WantedHeightAddition = DoLerp ? Mathf.Lerp(LastWantedHeightAdjustment, WantedHeightAddition, Time.deltaTime) : WantedHeightAddition;
        LastWantedHeightAdjustment = WantedHeightAddition;

        VerticalPosition += WantedHeightAddition;
        //Calculation for wanted angle
        float AngleToMove = self.eulerAngles.y;
        // The manual orbit offset is added only while the manual timer is running.
        AngleToMove = DoLerp ? Mathf.LerpAngle(AngleToMove, LastTargetAngle + (ManualControlTimer > 0 ? ManualAngleChange : 0), 3.0f * Time.unscaledDeltaTime) : LastTargetAngle;

        Quaternion CurrentRotationTransform = Quaternion.Euler(0F, AngleToMove, 0F);


        //Calculation for wanted world position
        Vector3 WantedPosition = target.position;


        // With no manual zoom, angle 0 sits 4.5 units behind; after SetCameraAngle seeds 9, it
        // eases inward from 9.
        float WantedDistanceOffset = 4.5f;
        WantedDistanceOffset += ManualZoomChange;
        if (CameraAngle == 0)
            WantedDistanceOffset = DoLerp ? Mathf.Lerp(LastFPDistance, WantedDistanceOffset, Time.deltaTime) : WantedDistanceOffset;
        LastFPDistance = WantedDistanceOffset;

        switch (CameraAngle)
        {
            case 0:
               
                WantedPosition -= CurrentRotationTransform * (Vector3.forward * WantedDistanceOffset);
                break;
            case 2:
                // Angle 2 sits 1.5 units left and 1.5 back relative to the vehicle's third-person
                // transform, ignoring the velocity heading.
                Transform VehicleTransform = vehicle.Camera3rdPersonTransform.transform;
                WantedPosition += (-VehicleTransform.right * 1.5f) + (-VehicleTransform.forward * 1.5f);
                break;
            case 3:
            case 4:
                // Fixed 15 units behind the heading; manual zoom has no effect here.
                WantedPosition -= CurrentRotationTransform * (Vector3.forward * 15);
                break;
        }


        // The computed height replaces the target's own y.
        WantedPosition.y = VerticalPosition;
        WantedPosition.y += LookChangePercent * 3.0f;


        // With LerpValue 1 and a smoothDeltaTime of 0.02, each call covers 0.6 of the remaining
        // gap.
        self.position = DoLerp ? Vector3.Lerp(self.position, WantedPosition, LerpValue * Time.smoothDeltaTime * 30) : WantedPosition;

        // Aims 1.5 units above the target, or 0.75 for angle 2.
        Quaternion WantedLookAt = Quaternion.LookRotation((target.position + targetOffset   + (Vector3.up * (CameraAngle == 2 ? 0.75f : 1.5f))) - self.position);
        WantedLookAt *= Quaternion.Euler(new Vector3(LookChangePercent * 10.0f, 0.0f, 0.0f));
        self.rotation = DoLerp ? Quaternion.Lerp(self.rotation, WantedLookAt, LerpValue) : WantedLookAt;
        
    }

    public void SetFollowTarget(Rigidbody Target)
    {
        ActiveFollowTarget = Target;
    }

    private void SetCameraCullingMask(LayerMask WantedMask)
    {
        MainCamera.cullingMask = WantedMask;
    }

    /// <summary>
    /// Per-angle settings are applied only in Ingame mode, but the angle is stored and saved in
    /// every mode.
    /// </summary>
    public void SetCameraAngle(int AngleID, bool IsUserSet = false)
    {
        // A value pushed past 4 by NextCameraAngle wraps back to 0 here.
        CameraAngle = AngleID;
        if (CameraAngle < 0 || CameraAngle >= 5)
        {
            CameraAngle = 0;
        }

        // Always false here, so each ternary below takes its second value.
        bool UseFPSValues = false;

        switch (CurrentCameraMode)
        {
            case CameraMode.Ingame:

                switch (CameraAngle)
                {

                    case 0:
                        MainCamera.nearClipPlane = 0.1f;
                        UpdateFOV(false);
                        SetCameraCullingMask(ThirdPersonLayerMask);

                        // These values seed the smoothing in UpdateIngameCam.
                        LastFPDistance = UseFPSValues ? 22 : 9;
                        LastWantedHeightAdjustment = UseFPSValues ? 11 : 5;

                        if (IsUserSet)
                            IngameMessageManager.Instance.ShowMessage("Full View Camera", 1.0f, 0.2f, true);

                        break;
                    case 1:
                        MainCamera.nearClipPlane = 0.01f;
                        UpdateFOV(true);
                        SetCameraCullingMask(FirstPersonLayerMask);

                        LastFPDistance = UseFPSValues ? 28 : 9.5f;
                        LastWantedHeightAdjustment = 0;


                        if (IsUserSet)
                            IngameMessageManager.Instance.ShowMessage("1st Person Camera", 1.0f, 0.2f, true);

                        break;
                    case 2:
                        // This re-enters SetCameraAngle with 3, which also shows that view's
                        // message even when IsUserSet was false.
                        NextCameraAngle();
                        break;
                    case 3:
                        MainCamera.nearClipPlane = 0.1f;
                        UpdateFOV(false);
                        SetCameraCullingMask(ThirdPersonLayerMask);

                        LastFPDistance = UseFPSValues ? 28 : 9;
                        LastWantedHeightAdjustment = 9;


                        if (IsUserSet)
                            IngameMessageManager.Instance.ShowMessage("Far View Camera", 1.0f, 0.2f, true);
                        break;
                    case 4:

                        MainCamera.nearClipPlane = 0.1f;
                        UpdateFOV(false);
                        SetCameraCullingMask(ThirdPersonLayerMask);

                        LastFPDistance = 0;
                        LastWantedHeightAdjustment = 9;


                        if (IsUserSet)
                            IngameMessageManager.Instance.ShowMessage("Cinematic Chase Camera", 1.0f, 0.2f, true);
                        break;
                }

                break;
            case CameraMode.Menu:
                break;
            case CameraMode.Cutscene:
                break;
            default:
                break;
        }

        // After the case-2 re-entry, CameraAngle is already 3, so 3 is saved twice.
        PlayerPrefs.SetInt("CameraAngle", CameraAngle);
    }

    public void NextCameraAngle()
    {
        HasCameraAngleBeenChangedThisSession = true;
        // From 4 this becomes 5, which SetCameraAngle resets to 0.
        CameraAngle += 1;
        SetCameraAngle(CameraAngle, true);
    }
}
