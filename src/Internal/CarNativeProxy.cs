/*
 * Exposes one native car through a struct that holds only its pointer. Create gets the pointer
 * from the library. Properties and methods pass it, with their arguments, to the matching
 * NativeAPI entry. Destroy hands it back. Because this is a struct, every copy holds the same
 * pointer, so all copies act on one car. Getter-only members report native state. Setter-only
 * members push settings this struct cannot read back. Out and ref parameters let the library fill
 * results in place.
 */
using System;
using UnityEngine;

namespace PelvaLix.Internal
{
    /// <summary>
    /// Handle to a native car: each member is one native call, nothing is cached.
    /// </summary>
    internal struct CarNativeProxy
    {
        /// <summary>
        /// A default-constructed proxy holds IntPtr.Zero here; within this struct, only Create
        /// assigns it.
        /// </summary>
        IntPtr m_ptr;

        public static CarNativeProxy Create()
        {
            return new CarNativeProxy { m_ptr = NativeAPI.CX_CreateCar() };
        }

        /// <summary>
        /// This method is static and takes the proxy by value, so it releases the pointer without
        /// clearing it in the caller's proxy or in any copy, and every one of them still holds it
        /// afterwards.
        /// </summary>
        public static void Destroy(CarNativeProxy proxy)
        {
            NativeAPI.CX_DestroyCar(proxy.m_ptr);
        }

        public IntPtr GetNativePtr()
        {
            return m_ptr;
        }

        public bool active
        {
            get { return NativeAPI.CX_CarGetActive(m_ptr); }
            set { NativeAPI.CX_CarSetActive(m_ptr, value); }
        }

        public bool positionIntegration
        {
            get { return NativeAPI.CX_CarGetPositionIntegration(m_ptr); }
            set { NativeAPI.CX_CarSetPositionIntegration(m_ptr, value); }
        }

        /// <summary>
        /// This is a double, unlike brake, handBrake and clutch, which are float. CX_CarGetAccel
        /// and CX_CarSetAccel are declared with double to match.
        /// </summary>
        public double accel
        {
            get { return NativeAPI.CX_CarGetAccel(m_ptr); }
            set { NativeAPI.CX_CarSetAccel(m_ptr, value); }
        }

        public float brake
        {
            get { return NativeAPI.CX_CarGetBrake(m_ptr); }
            set { NativeAPI.CX_CarSetBrake(m_ptr, value); }
        }

        public float handBrake
        {
            get { return NativeAPI.CX_CarGetHandBrake(m_ptr); }
            set { NativeAPI.CX_CarSetHandBrake(m_ptr, value); }
        }

        public float clutch
        {
            get { return NativeAPI.CX_CarGetClutch(m_ptr); }
            set { NativeAPI.CX_CarSetClutch(m_ptr, value); }
        }

        public bool autoClutch
        {
            get { return NativeAPI.CX_CarGetAutoClutch(m_ptr); }
            set { NativeAPI.CX_CarSetAutoClutch(m_ptr, value); }
        }

        public int gear
        {
            get { return NativeAPI.CX_CarGetGear(m_ptr); }
            set { NativeAPI.CX_CarSetGear(m_ptr, value); }
        }

        /// <summary>
        /// Unlike the read-only state further down, engine speed has a setter as well, so managed
        /// code can force the RPM.
        /// </summary>
        public float currentRPM
        {
            get { return NativeAPI.CX_CarGetCurrentRPM(m_ptr); }
            set { NativeAPI.CX_CarSetCurrentRPM(m_ptr, value); }
        }

        public bool ignition
        {
            get { return NativeAPI.CX_CarGetIgnition(m_ptr); }
            set { NativeAPI.CX_CarSetIgnition(m_ptr, value); }
        }

        public float starter
        {
            get { return NativeAPI.CX_CarGetStarter(m_ptr); }
            set { NativeAPI.CX_CarSetStarter(m_ptr, value); }
        }

        public float gearBoxUpLimitRPM
        {
            get { return NativeAPI.CX_CarGetGearBoxUpLimitRPM(m_ptr); }
            set { NativeAPI.CX_CarSetGearBoxUpLimitRPM(m_ptr, value); }
        }

        public float gearBoxDownLimitRPM
        {
            get { return NativeAPI.CX_CarGetGearBoxDownLimitRPM(m_ptr); }
            set { NativeAPI.CX_CarSetGearBoxDownLimitRPM(m_ptr, value); }
        }

        public float standingStartRPMDown
        {
            get { return NativeAPI.CX_CarGetStandingStartRPMDown(m_ptr); }
            set { NativeAPI.CX_CarSetStandingStartRPMDown(m_ptr, value); }
        }

        public float standingStartRPMUp
        {
            get { return NativeAPI.CX_CarGetStandingStartRPMUp(m_ptr); }
            set { NativeAPI.CX_CarSetStandingStartRPMUp(m_ptr, value); }
        }

        public GearType gearType
        {
            get { return NativeAPI.CX_CarGetGearType(m_ptr); }
            set { NativeAPI.CX_CarSetGearType(m_ptr, value); }
        }

        public GearShiftType gearShifting
        {
            get { return NativeAPI.CX_CarGetGearShifting(m_ptr); }
            set { NativeAPI.CX_CarSetGearShifting(m_ptr, value); }
        }

        public bool useTC
        {
            get { return NativeAPI.CX_CarGetUseTC(m_ptr); }
            set { NativeAPI.CX_CarSetUseTC(m_ptr, value); }
        }

        public float engineRevLimiter
        {
            get { return NativeAPI.CX_CarGetEngineRevLimiter(m_ptr); }
            set { NativeAPI.CX_CarSetEngineRevLimiter(m_ptr, value); }
        }

        public float engineIdleRPM
        {
            get { return NativeAPI.CX_CarGetEngineIdleRPM(m_ptr); }
            set { NativeAPI.CX_CarSetEngineIdleRPM(m_ptr, value); }
        }

        public int numGears
        {
            get { return NativeAPI.CX_CarGetNumGears(m_ptr); }
            set { NativeAPI.CX_CarSetNumGears(m_ptr, value); }
        }

        /// <summary>
        /// The members from here through steerAngle have getters only. They are values the library
        /// reports and that this proxy cannot set.
        /// </summary>
        public float load
        {
            get { return NativeAPI.CX_CarGetLoad(m_ptr); }
        }

        public float longAccel
        {
            get { return NativeAPI.CX_CarGetLongAccel(m_ptr); }
        }

        public bool isShifting
        {
            get { return NativeAPI.CX_CarGetIsShifting(m_ptr); }
        }

        public bool isEngineWorks
        {
            get { return NativeAPI.CX_CarGetIsEngineWorks(m_ptr); }
        }

        public float steerAngle
        {
            get { return NativeAPI.CX_CarGetSteerAngle(m_ptr); }
        }

        /// <summary>
        /// The members from here through aeroRearDownforce have setters only, so values pushed
        /// through them cannot be read back from this struct.
        /// </summary>
        public bool simpleMode
        {
            set { NativeAPI.CX_CarSetSimpleMode(m_ptr, value); }
        }

        public int integrationSteps
        {
            set { NativeAPI.CX_CarSetIntegrationSteps(m_ptr, value); }
        }

        public float ackerman
        {
            set { NativeAPI.CX_CarSetAckerman(m_ptr, value); }
        }

        public float frontStabSpringCoef
        {
            set { NativeAPI.CX_CarSetFrontStabSpringCoef(m_ptr, value); }
        }

        public float rearStabSpringCoef
        {
            set { NativeAPI.CX_CarSetRearStabSpringCoef(m_ptr, value); }
        }

        public SuspensionType frontSuspensionType
        {
            set { NativeAPI.CX_CarSetFrontSuspensionType(m_ptr, value); }
        }

        public SuspensionType rearSuspensionType
        {
            set { NativeAPI.CX_CarSetRearSuspensionType(m_ptr, value); }
        }

        public float brakeFrontBalance
        {
            set { NativeAPI.CX_CarSetBrakeFrontBalance(m_ptr, value); }
        }

        public float brakeTorque
        {
            set { NativeAPI.CX_CarSetBrakeTorque(m_ptr, value); }
        }

        public bool useABS
        {
            set { NativeAPI.CX_CarSetUseABS(m_ptr, value); }
        }

        public float engineBrakeTorqueRatio
        {
            set { NativeAPI.CX_CarSetEngineBrakeTorqueRatio(m_ptr, value); }
        }

        public float engineInertiaRatio
        {
            set { NativeAPI.CX_CarSetEngineInertiaRatio(m_ptr, value); }
        }

        public float engineCutRPM
        {
            set { NativeAPI.CX_CarSetEngineCutRPM(m_ptr, value); }
        }

        public float gearShiftingDelay
        {
            set { NativeAPI.CX_CarSetGearShiftingDelay(m_ptr, value); }
        }

        public float viscoDiffCoef
        {
            set { NativeAPI.CX_CarSetViscoDiffCoef(m_ptr, value); }
        }

        public float diffLossCoef
        {
            set { NativeAPI.CX_CarSetDiffLossCoef(m_ptr, value); }
        }

        public float transmissionLossCoef
        {
            set { NativeAPI.CX_CarSetTransmissionLossCoef(m_ptr, value); }
        }

        public float clutchMaxTorque
        {
            set { NativeAPI.CX_CarSetClutchMaxTorque(m_ptr, value); }
        }

        public float finaldrive
        {
            set { NativeAPI.CX_CarSetFinalDrive(m_ptr, value); }
        }

        public float aeroCx
        {
            set { NativeAPI.CX_CarSetAeroCx(m_ptr, value); }
        }

        public float aeroSx
        {
            set { NativeAPI.CX_CarSetAeroSx(m_ptr, value); }
        }

        public float aeroFrontDownforce
        {
            set { NativeAPI.CX_CarSetAeroFrontDownforce(m_ptr, value); }
        }

        public float aeroRearDownforce
        {
            set { NativeAPI.CX_CarSetAeroRearDownforce(m_ptr, value); }
        }

        /// <summary>
        /// Each call wraps the slot's native pointer in a new WheelNativeProxy, so two calls for
        /// the same slot return distinct IWheel instances over the same native wheel.
        /// </summary>
        public IWheel GetWheel(int i)
        {
            return new WheelNativeProxy(NativeAPI.CX_CarGetWheel(m_ptr, i));
        }

        public void GearUp()
        {
            NativeAPI.CX_CarGearUp(m_ptr);
        }

        public void GearDown()
        {
            NativeAPI.CX_CarGearDown(m_ptr);
        }

        /// <summary>
        /// SetFront and SetRear each take two ints, left first and then right.
        /// </summary>
        public void SetFront(int left, int right)
        {
            NativeAPI.CX_CarSetFront(m_ptr, left, right);
        }

        public void SetRear(int left, int right)
        {
            NativeAPI.CX_CarSetRear(m_ptr, left, right);
        }

        public void SetFrontTyreType(TyreType type, float width, float profile)
        {
            NativeAPI.CX_CarSetFrontTyreType(m_ptr, type, width, profile);
        }

        public void SetRearTyreType(TyreType type, float width, float profile)
        {
            NativeAPI.CX_CarSetRearTyreType(m_ptr, type, width, profile);
        }

        /// <summary>
        /// Takes the same pair as CarDesc.Engine's maxTorque and maxTorqueRPM. That class documents
        /// this pair as the whole curve when its sample array is empty.
        /// </summary>
        public void SetEngineMaxTorque(float torque, float rpm)
        {
            NativeAPI.CX_CarSetEngineMaxTorque(m_ptr, torque, rpm);
        }

        /// <summary>
        /// The torque curve goes across as a count, then one call per index with an rpm and torque
        /// pair, then a finalize call with no arguments. The clutch map below follows the same
        /// three-call shape with pedal and remap pairs.
        /// </summary>
        public void SetEngineTorqueCurveNumSamples(int count)
        {
            NativeAPI.CX_CarSetEngineTorqueCurveNumSamples(m_ptr, count);
        }

        public void SetEngineTorqueCurveSample(int i, float rpm, float torque)
        {
            NativeAPI.CX_CarSetEngineTorqueCurveSample(m_ptr, i, rpm, torque);
        }

        public void SetEngineTorqueCurveFinalize()
        {
            NativeAPI.CX_CarSetEngineTorqueCurveFinalize(m_ptr);
        }

        public void SetClutchMapCurveNumSamples(int count)
        {
            NativeAPI.CX_CarSetClutchMapCurveNumSamples(m_ptr, count);
        }

        public void SetClutchMapCurveSample(int i, float pedal, float remap)
        {
            NativeAPI.CX_CarSetClutchMapCurveSample(m_ptr, i, pedal, remap);
        }

        public void SetClutchMapCurveFinalize()
        {
            NativeAPI.CX_CarSetClutchMapCurveFinalize(m_ptr);
        }

        /// <summary>
        /// Ratios are set one index at a time; the gear count is the separate numGears property.
        /// </summary>
        public void SetGearRatio(int i, float ratio)
        {
            NativeAPI.CX_CarSetGearRatio(m_ptr, i, ratio);
        }

        public void SetEngineTurboParams(float pressure)
        {
            NativeAPI.CX_CarSetEngineTurboParams(m_ptr, pressure);
        }

        /// <summary>
        /// All three results come back from one native call through out parameters.
        /// </summary>
        public void GetEngineTurboParams(out float maxTurboPressure, out float curTurboPressure, out float blowOff)
        {
            NativeAPI.CX_CarGetEngineTurboParams(m_ptr, out maxTurboPressure, out curTurboPressure, out blowOff);
        }

        public void GetDynoGraphAtRPM(float rpm, out float torq, out float hp, out float whp)
        {
            NativeAPI.CX_CarGetDynoGraphAtRPM(m_ptr, rpm, out torq, out hp, out whp);
        }

        /// <summary>
        /// bounds is a by-value parameter, so the ref handed to the library points at this method's
        /// own copy and the caller's Bounds is left unchanged.
        /// </summary>
        public Vector3 CalcCenterMassLocalSpace(float rightPercent, bool rightFromWheels, float frontPercent,
            bool frontFromWheels, float upPercent, Bounds bounds)
        {
            Vector3 result;
            NativeAPI.CX_CarCalcCenterMassLocalSpace(m_ptr, rightPercent, rightFromWheels, frontPercent, frontFromWheels,
                upPercent, ref bounds, out result);
            return result;
        }

        public Inertia CalcInertia(float mass, float x, float y, float z)
        {
            Inertia result;
            NativeAPI.CX_CarCalcInertia(m_ptr, mass, x, y, z, out result);
            return result;
        }

        /// <summary>
        /// The struct goes by ref, so the library receives the address of the caller's
        /// RigidBodyDesc. GetRigidBody below does the same, which means the caller must pass an
        /// initialized struct to both.
        /// </summary>
        public void SetRigidBody(ref RigidBodyDesc desc)
        {
            NativeAPI.CX_CarSetRigidBody(m_ptr, ref desc);
        }

        public void GetRigidBody(ref RigidBodyDesc desc)
        {
            NativeAPI.CX_CarGetRigidBody(m_ptr, ref desc);
        }

        /// <summary>
        /// Total forces and torques come back together through out parameters.
        /// </summary>
        public void GetTotals(out Vector3 forces, out Vector3 torques)
        {
            NativeAPI.CX_CarGetTotals(m_ptr, out forces, out torques);
        }

        /// <summary>
        /// The plane, like bounds above, is a by-value parameter passed on by ref, so the caller's
        /// copy is untouched.
        /// </summary>
        public void SetAlignPlane(Plane plane, bool usePlane)
        {
            NativeAPI.CX_CarSetAlignPlane(m_ptr, ref plane, usePlane);
        }

        /// <summary>
        /// The matrix is also copied into this parameter before its address goes to the library.
        /// </summary>
        public void UpdateWheels(Matrix4x4 localToWorld)
        {
            NativeAPI.CX_CarUpdateWheels(m_ptr, ref localToWorld);
        }
    }
}
