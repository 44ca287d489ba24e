/*
 * Declares the entry points into the native library that CarNativeProxy calls. They fall into
 * groups: materials, library-wide calls, car state, car settings, car actions and wheels. Every
 * call except CX_CreateMaterial, CX_CreateCar, CX_Step, CX_IsDriftMode and CX_SetDriftMode takes
 * an IntPtr handle first. The only declared sources of such handles are CX_CreateMaterial,
 * CX_CreateCar, CX_CarGetWheel and CX_WheelGetMaterial. No attribute overrides marshaling, so
 * defaults apply: enums cross as their int values, out and ref structs cross as pointers to
 * field-by-field memory, and the calling convention is the platform default. Each managed
 * signature must match its native one exactly, because a mismatch is not caught when the code
 * compiles.
 */
using System;
using System.Runtime.InteropServices;
using UnityEngine;

namespace PelvaLix.Internal
{
    /// <summary>
    /// The native vehicle simulation library. C bools are int; structs go by ref.
    /// </summary>
    internal static class NativeAPI
    {
        /// <summary>
        /// The runtime resolves this base name to the platform's file, for example PelvaLix.dll on
        /// Windows or libPelvaLix.so on Linux, when one of these functions is first called. A
        /// missing library therefore surfaces then as a DllNotFoundException, not at startup.
        /// </summary>
        const string DLL = "PelvaLix";

        /// <summary>
        /// CX_DestroyMaterial below releases a handle that this call created.
        /// </summary>
        [DllImport(DLL)] public static extern IntPtr CX_CreateMaterial();
        [DllImport(DLL)] public static extern void CX_DestroyMaterial(IntPtr material);
        /// <summary>
        /// The type crosses as a plain int rather than SurfaceType, so callers cast. With
        /// SurfaceType's order, Asphalt is 0 and Ice is 5.
        /// </summary>
        [DllImport(DLL)] public static extern int CX_MaterialGetType(IntPtr material);
        [DllImport(DLL)] public static extern void CX_MaterialSetType(IntPtr material, int type);
        [DllImport(DLL)] public static extern float CX_MaterialGetWheelRollFric(IntPtr material);
        [DllImport(DLL)] public static extern void CX_MaterialSetWheelRollFric(IntPtr material, float value);
        [DllImport(DLL)] public static extern float CX_MaterialGetFrictionMultiplier(IntPtr material);
        [DllImport(DLL)] public static extern void CX_MaterialSetFrictionMultiplier(IntPtr material, float value);
        [DllImport(DLL)] public static extern float CX_MaterialGetBumpMin(IntPtr material);
        [DllImport(DLL)] public static extern void CX_MaterialSetBumpMin(IntPtr material, float value);
        [DllImport(DLL)] public static extern float CX_MaterialGetBumpMax(IntPtr material);
        [DllImport(DLL)] public static extern void CX_MaterialSetBumpMax(IntPtr material, float value);
        [DllImport(DLL)] public static extern float CX_MaterialGetBumpScale(IntPtr material);
        [DllImport(DLL)] public static extern void CX_MaterialSetBumpScale(IntPtr material, float value);

        [DllImport(DLL)] public static extern IntPtr CX_CreateCar();
        [DllImport(DLL)] public static extern void CX_DestroyCar(IntPtr car);
        [DllImport(DLL)] public static extern void CX_AddCar(IntPtr car);
        [DllImport(DLL)] public static extern void CX_RemoveCar(IntPtr car);
        /// <summary>
        /// These calls take no car handle, so they act on library-wide state rather than on one
        /// car; the drift-mode pair below does the same.
        /// </summary>
        [DllImport(DLL)] public static extern void CX_Step(float dt);
        /// <summary>
        /// A nonzero int returned by the library reads as true.
        /// </summary>
        [DllImport(DLL)] public static extern bool CX_IsDriftMode();
        [DllImport(DLL)] public static extern void CX_SetDriftMode(bool value);

        [DllImport(DLL)] public static extern bool CX_CarGetActive(IntPtr car);
        [DllImport(DLL)] public static extern void CX_CarSetActive(IntPtr car, bool value);
        [DllImport(DLL)] public static extern bool CX_CarGetPositionIntegration(IntPtr car);
        [DllImport(DLL)] public static extern void CX_CarSetPositionIntegration(IntPtr car, bool value);
        /// <summary>
        /// Accel is double on this side, so the native function must use a double as well.
        /// Declaring it float here would misread the value, because each argument's width must
        /// match the native one.
        /// </summary>
        [DllImport(DLL)] public static extern double CX_CarGetAccel(IntPtr car);
        [DllImport(DLL)] public static extern void CX_CarSetAccel(IntPtr car, double value);
        [DllImport(DLL)] public static extern float CX_CarGetBrake(IntPtr car);
        [DllImport(DLL)] public static extern void CX_CarSetBrake(IntPtr car, float value);
        [DllImport(DLL)] public static extern float CX_CarGetHandBrake(IntPtr car);
        [DllImport(DLL)] public static extern void CX_CarSetHandBrake(IntPtr car, float value);
        [DllImport(DLL)] public static extern float CX_CarGetClutch(IntPtr car);
        [DllImport(DLL)] public static extern void CX_CarSetClutch(IntPtr car, float value);
        [DllImport(DLL)] public static extern bool CX_CarGetAutoClutch(IntPtr car);
        [DllImport(DLL)] public static extern void CX_CarSetAutoClutch(IntPtr car, bool value);
        [DllImport(DLL)] public static extern int CX_CarGetGear(IntPtr car);
        [DllImport(DLL)] public static extern void CX_CarSetGear(IntPtr car, int value);
        [DllImport(DLL)] public static extern float CX_CarGetCurrentRPM(IntPtr car);
        [DllImport(DLL)] public static extern void CX_CarSetCurrentRPM(IntPtr car, float value);
        [DllImport(DLL)] public static extern bool CX_CarGetIgnition(IntPtr car);
        [DllImport(DLL)] public static extern void CX_CarSetIgnition(IntPtr car, bool value);
        [DllImport(DLL)] public static extern float CX_CarGetStarter(IntPtr car);
        [DllImport(DLL)] public static extern void CX_CarSetStarter(IntPtr car, float value);
        [DllImport(DLL)] public static extern float CX_CarGetGearBoxUpLimitRPM(IntPtr car);
        [DllImport(DLL)] public static extern void CX_CarSetGearBoxUpLimitRPM(IntPtr car, float value);
        [DllImport(DLL)] public static extern float CX_CarGetGearBoxDownLimitRPM(IntPtr car);
        [DllImport(DLL)] public static extern void CX_CarSetGearBoxDownLimitRPM(IntPtr car, float value);
        [DllImport(DLL)] public static extern float CX_CarGetStandingStartRPMDown(IntPtr car);
        [DllImport(DLL)] public static extern void CX_CarSetStandingStartRPMDown(IntPtr car, float value);
        [DllImport(DLL)] public static extern float CX_CarGetStandingStartRPMUp(IntPtr car);
        [DllImport(DLL)] public static extern void CX_CarSetStandingStartRPMUp(IntPtr car, float value);
        /// <summary>
        /// Enums cross as their int values, so GearType's order must match the library's numbering:
        /// RearWheelDrive 0, FrontWheelDrive 1, AllWheelDrive 2. Inserting a member shifts every
        /// value after it, and the same applies to GearShiftType, SuspensionType and TyreType.
        /// </summary>
        [DllImport(DLL)] public static extern GearType CX_CarGetGearType(IntPtr car);
        [DllImport(DLL)] public static extern void CX_CarSetGearType(IntPtr car, GearType value);
        [DllImport(DLL)] public static extern GearShiftType CX_CarGetGearShifting(IntPtr car);
        [DllImport(DLL)] public static extern void CX_CarSetGearShifting(IntPtr car, GearShiftType value);
        [DllImport(DLL)] public static extern bool CX_CarGetUseTC(IntPtr car);
        [DllImport(DLL)] public static extern void CX_CarSetUseTC(IntPtr car, bool value);
        [DllImport(DLL)] public static extern float CX_CarGetEngineRevLimiter(IntPtr car);
        [DllImport(DLL)] public static extern void CX_CarSetEngineRevLimiter(IntPtr car, float value);
        [DllImport(DLL)] public static extern float CX_CarGetEngineIdleRPM(IntPtr car);
        [DllImport(DLL)] public static extern void CX_CarSetEngineIdleRPM(IntPtr car, float value);
        [DllImport(DLL)] public static extern int CX_CarGetNumGears(IntPtr car);
        [DllImport(DLL)] public static extern void CX_CarSetNumGears(IntPtr car, int value);

        /// <summary>
        /// These functions are getters only, with no matching setter declared.
        /// </summary>
        [DllImport(DLL)] public static extern float CX_CarGetLoad(IntPtr car);
        [DllImport(DLL)] public static extern float CX_CarGetLongAccel(IntPtr car);
        [DllImport(DLL)] public static extern bool CX_CarGetIsShifting(IntPtr car);
        [DllImport(DLL)] public static extern bool CX_CarGetIsEngineWorks(IntPtr car);
        [DllImport(DLL)] public static extern float CX_CarGetSteerAngle(IntPtr car);

        /// <summary>
        /// From here through CX_CarSetAeroRearDownforce the functions are setters only, and no
        /// getter is declared for any of them.
        /// </summary>
        [DllImport(DLL)] public static extern void CX_CarSetSimpleMode(IntPtr car, bool value);
        [DllImport(DLL)] public static extern void CX_CarSetIntegrationSteps(IntPtr car, int value);
        [DllImport(DLL)] public static extern void CX_CarSetAckerman(IntPtr car, float value);
        [DllImport(DLL)] public static extern void CX_CarSetFrontStabSpringCoef(IntPtr car, float value);
        [DllImport(DLL)] public static extern void CX_CarSetRearStabSpringCoef(IntPtr car, float value);
        [DllImport(DLL)] public static extern void CX_CarSetFrontSuspensionType(IntPtr car, SuspensionType value);
        [DllImport(DLL)] public static extern void CX_CarSetRearSuspensionType(IntPtr car, SuspensionType value);
        [DllImport(DLL)] public static extern void CX_CarSetBrakeFrontBalance(IntPtr car, float value);
        [DllImport(DLL)] public static extern void CX_CarSetBrakeTorque(IntPtr car, float value);
        [DllImport(DLL)] public static extern void CX_CarSetUseABS(IntPtr car, bool value);
        [DllImport(DLL)] public static extern void CX_CarSetEngineBrakeTorqueRatio(IntPtr car, float value);
        [DllImport(DLL)] public static extern void CX_CarSetEngineInertiaRatio(IntPtr car, float value);
        [DllImport(DLL)] public static extern void CX_CarSetEngineCutRPM(IntPtr car, float value);
        [DllImport(DLL)] public static extern void CX_CarSetGearShiftingDelay(IntPtr car, float value);
        [DllImport(DLL)] public static extern void CX_CarSetViscoDiffCoef(IntPtr car, float value);
        [DllImport(DLL)] public static extern void CX_CarSetDiffLossCoef(IntPtr car, float value);
        [DllImport(DLL)] public static extern void CX_CarSetTransmissionLossCoef(IntPtr car, float value);
        [DllImport(DLL)] public static extern void CX_CarSetClutchMaxTorque(IntPtr car, float value);
        [DllImport(DLL)] public static extern void CX_CarSetFinalDrive(IntPtr car, float value);
        [DllImport(DLL)] public static extern void CX_CarSetAeroCx(IntPtr car, float value);
        [DllImport(DLL)] public static extern void CX_CarSetAeroSx(IntPtr car, float value);
        [DllImport(DLL)] public static extern void CX_CarSetAeroFrontDownforce(IntPtr car, float value);
        [DllImport(DLL)] public static extern void CX_CarSetAeroRearDownforce(IntPtr car, float value);

        [DllImport(DLL)] public static extern void CX_CarGearUp(IntPtr car);
        [DllImport(DLL)] public static extern void CX_CarGearDown(IntPtr car);
        /// <summary>
        /// Both calls take the steer input and a lock value; only the second also takes dt, so only
        /// it is given the step length.
        /// </summary>
        [DllImport(DLL)] public static extern void CX_CarSteerAbsolute(IntPtr car, float steer, float lockRad);
        [DllImport(DLL)] public static extern void CX_CarSteerAssistent(IntPtr car, float steer, float lockRad, float dt);
        [DllImport(DLL)] public static extern void CX_CarSetFront(IntPtr car, int left, int right);
        [DllImport(DLL)] public static extern void CX_CarSetRear(IntPtr car, int left, int right);
        [DllImport(DLL)] public static extern void CX_CarSetFrontTyreType(IntPtr car, TyreType type, float width, float profile);
        [DllImport(DLL)] public static extern void CX_CarSetRearTyreType(IntPtr car, TyreType type, float width, float profile);
        [DllImport(DLL)] public static extern void CX_CarSetEngineMaxTorque(IntPtr car, float torque, float rpm);
        /// <summary>
        /// Samples are sent by index i, after the count call and before the finalize call.
        /// </summary>
        [DllImport(DLL)] public static extern void CX_CarSetEngineTorqueCurveNumSamples(IntPtr car, int count);
        [DllImport(DLL)] public static extern void CX_CarSetEngineTorqueCurveSample(IntPtr car, int i, float rpm, float torque);
        [DllImport(DLL)] public static extern void CX_CarSetEngineTorqueCurveFinalize(IntPtr car);
        [DllImport(DLL)] public static extern void CX_CarSetClutchMapCurveNumSamples(IntPtr car, int count);
        [DllImport(DLL)] public static extern void CX_CarSetClutchMapCurveSample(IntPtr car, int i, float pedal, float remap);
        [DllImport(DLL)] public static extern void CX_CarSetClutchMapCurveFinalize(IntPtr car);
        [DllImport(DLL)] public static extern void CX_CarSetGearRatio(IntPtr car, int i, float ratio);
        [DllImport(DLL)] public static extern void CX_CarSetEngineTurboParams(IntPtr car, float pressure);
        /// <summary>
        /// The three out floats are written by the library, so the caller's variables need no
        /// starting value.
        /// </summary>
        [DllImport(DLL)] public static extern void CX_CarGetEngineTurboParams(IntPtr car, out float maxPressure, out float curPressure, out float blowOff);
        [DllImport(DLL)] public static extern void CX_CarGetDynoGraphAtRPM(IntPtr car, float rpm, out float torq, out float hp, out float whp);
        /// <summary>
        /// Bounds goes by pointer, so the library must read the layout Unity gives it, center
        /// followed by extents. Both bools cross as 4-byte ints between the floats.
        /// </summary>
        [DllImport(DLL)] public static extern void CX_CarCalcCenterMassLocalSpace(IntPtr car, float rightPercent, bool rightFromWheels,
            float frontPercent, bool frontFromWheels, float upPercent, ref Bounds bounds, out Vector3 result);
        /// <summary>
        /// Inertia is filled through an out pointer, so its managed field layout must match the
        /// native struct.
        /// </summary>
        [DllImport(DLL)] public static extern void CX_CarCalcInertia(IntPtr car, float mass, float x, float y, float z, out Inertia result);
        /// <summary>
        /// Both calls use ref, so each receives the address of the caller's RigidBodyDesc, which
        /// must be initialized first.
        /// </summary>
        [DllImport(DLL)] public static extern void CX_CarSetRigidBody(IntPtr car, ref RigidBodyDesc desc);
        [DllImport(DLL)] public static extern void CX_CarGetRigidBody(IntPtr car, ref RigidBodyDesc desc);
        [DllImport(DLL)] public static extern void CX_CarGetTotals(IntPtr car, out Vector3 forces, out Vector3 torques);
        /// <summary>
        /// Plane crosses by pointer as its normal vector followed by its distance.
        /// </summary>
        [DllImport(DLL)] public static extern void CX_CarSetAlignPlane(IntPtr car, ref Plane plane, bool usePlane);
        [DllImport(DLL)] public static extern void CX_CarUpdateWheels(IntPtr car, ref Matrix4x4 localToWorld);
        /// <summary>
        /// This is the only declared source of wheel handles; no wheel create or destroy call
        /// appears among these declarations.
        /// </summary>
        [DllImport(DLL)] public static extern IntPtr CX_CarGetWheel(IntPtr car, int i);

        [DllImport(DLL)] public static extern bool CX_WheelGetEnabled(IntPtr wheel);
        [DllImport(DLL)] public static extern void CX_WheelSetEnabled(IntPtr wheel, bool value);
        /// <summary>
        /// Radius, width and mass are double while the other wheel settings are float, matching the
        /// types in IWheel.
        /// </summary>
        [DllImport(DLL)] public static extern double CX_WheelGetRadius(IntPtr wheel);
        [DllImport(DLL)] public static extern void CX_WheelSetRadius(IntPtr wheel, double value);
        [DllImport(DLL)] public static extern double CX_WheelGetWidth(IntPtr wheel);
        [DllImport(DLL)] public static extern void CX_WheelSetLeftHanded(IntPtr wheel, bool value);
        /// <summary>
        /// This is the only wheel setter that takes its value by ref, so the library receives the
        /// address of a Vector3.
        /// </summary>
        [DllImport(DLL)] public static extern void CX_WheelSetTopPos(IntPtr wheel, ref Vector3 value);
        [DllImport(DLL)] public static extern void CX_WheelSetMaxSpringLen(IntPtr wheel, float value);
        [DllImport(DLL)] public static extern void CX_WheelSetSpringCoef(IntPtr wheel, float value);
        [DllImport(DLL)] public static extern void CX_WheelSetFastBump(IntPtr wheel, float value);
        [DllImport(DLL)] public static extern void CX_WheelSetSlowBump(IntPtr wheel, float value);
        [DllImport(DLL)] public static extern void CX_WheelSetFastRebound(IntPtr wheel, float value);
        [DllImport(DLL)] public static extern void CX_WheelSetSlowRebound(IntPtr wheel, float value);
        [DllImport(DLL)] public static extern void CX_WheelSetCamber(IntPtr wheel, float value);
        [DllImport(DLL)] public static extern void CX_WheelSetToeIn(IntPtr wheel, float value);
        [DllImport(DLL)] public static extern void CX_WheelSetCaster(IntPtr wheel, float value);
        [DllImport(DLL)] public static extern void CX_WheelSetMass(IntPtr wheel, double value);
        [DllImport(DLL)] public static extern void CX_WheelSetFrictionMultiplier(IntPtr wheel, float value);
        [DllImport(DLL)] public static extern void CX_WheelSetTyrePressure(IntPtr wheel, float value);
        /// <summary>
        /// Rotation and position come back together from one call through out parameters.
        /// </summary>
        [DllImport(DLL)] public static extern void CX_WheelGetRotationAndPosition(IntPtr wheel, out Quaternion rotation, out Vector3 position);
        /// <summary>
        /// The bool result and both Vector3_d points come from one call; the points cross with
        /// Vector3_d's own field layout.
        /// </summary>
        [DllImport(DLL)] public static extern bool CX_WheelGetRayTracePoints(IntPtr wheel, out Vector3_d start, out Vector3_d finish);
        /// <summary>
        /// Position and normal go by ref and the surface goes as a raw IntPtr, the form
        /// IMaterial.GetNativePtr returns, so a managed RayTraceInfo must be taken apart before
        /// this call.
        /// </summary>
        [DllImport(DLL)] public static extern void CX_WheelSetRayTraceResult(IntPtr wheel, bool hit, ref Vector3_d position, ref Vector3 normal, IntPtr material);
        /// <summary>
        /// Returns only the native pointer; turning it back into the IMaterial that IWheel.material
        /// exposes is left to the caller.
        /// </summary>
        [DllImport(DLL)] public static extern IntPtr CX_WheelGetMaterial(IntPtr wheel);
    }
}
