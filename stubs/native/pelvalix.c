/* Stand-in for the native vehicle simulation library (not the real one): it keeps what is set and
   returns it, and does the few plain computations that the scripts rely on. No tyre or engine model. */
#include <math.h>
#include <stdlib.h>

typedef struct { float x, y, z; } Vec3;
typedef struct { double x, y, z; } Vec3d;
typedef struct { float x, y, z, w; } Quat;
typedef struct { float m[16]; } Mat4; /* column-major: row r, column c at m[c * 4 + r] */
typedef struct { Vec3 normal; float distance; } Plane;
typedef struct { Vec3 center, extents; } Bounds;
typedef struct { float ixx, ixy, ixz, iyy, iyz, izz; } Inertia;
typedef struct { float mass; Vec3 localCenterMass; Inertia inertia; Vec3 velocity, angularVelocity; Mat4 localToWorld; } RigidBodyDesc;
typedef struct { int type; float rollFric, friction, bumpMin, bumpMax, bumpScale; } Material;

#define MAX_SAMPLES 32
#define MAX_GEARS 25

/* Values with a getter and a setter, then values that are only set. */
#define CAR_PROPS(P) P(int, Active, active) P(int, PositionIntegration, positionIntegration) P(double, Accel, accel) \
    P(float, Brake, brake) P(float, HandBrake, handBrake) P(float, Clutch, clutch) P(int, AutoClutch, autoClutch) \
    P(int, Gear, gear) P(float, CurrentRPM, currentRPM) P(int, Ignition, ignition) P(float, Starter, starter) \
    P(float, GearBoxUpLimitRPM, gearBoxUpLimitRPM) P(float, GearBoxDownLimitRPM, gearBoxDownLimitRPM) \
    P(float, StandingStartRPMDown, standingStartRPMDown) P(float, StandingStartRPMUp, standingStartRPMUp) \
    P(int, GearType, gearType) P(int, GearShifting, gearShifting) P(int, UseTC, useTC) \
    P(float, EngineRevLimiter, engineRevLimiter) P(float, EngineIdleRPM, engineIdleRPM) P(int, NumGears, numGears)
#define CAR_SETTERS(P) P(int, SimpleMode, simpleMode) P(int, IntegrationSteps, integrationSteps) P(float, Ackerman, ackerman) \
    P(float, FrontStabSpringCoef, frontStabSpringCoef) P(float, RearStabSpringCoef, rearStabSpringCoef) \
    P(int, FrontSuspensionType, frontSuspensionType) P(int, RearSuspensionType, rearSuspensionType) \
    P(float, BrakeFrontBalance, brakeFrontBalance) P(float, BrakeTorque, brakeTorque) P(int, UseABS, useABS) \
    P(float, EngineBrakeTorqueRatio, engineBrakeTorqueRatio) P(float, EngineInertiaRatio, engineInertiaRatio) \
    P(float, EngineCutRPM, engineCutRPM) P(float, GearShiftingDelay, gearShiftingDelay) P(float, ViscoDiffCoef, viscoDiffCoef) \
    P(float, DiffLossCoef, diffLossCoef) P(float, TransmissionLossCoef, transmissionLossCoef) \
    P(float, ClutchMaxTorque, clutchMaxTorque) P(float, FinalDrive, finalDrive) P(float, AeroCx, aeroCx) P(float, AeroSx, aeroSx) \
    P(float, AeroFrontDownforce, aeroFrontDownforce) P(float, AeroRearDownforce, aeroRearDownforce)
#define WHEEL_PROPS(P) P(int, Enabled, enabled) P(double, Radius, radius)
#define WHEEL_SETTERS(P) P(int, LeftHanded, leftHanded) P(float, MaxSpringLen, maxSpringLen) P(float, SpringCoef, springCoef) \
    P(float, FastBump, fastBump) P(float, SlowBump, slowBump) P(float, FastRebound, fastRebound) \
    P(float, SlowRebound, slowRebound) P(float, Camber, camber) P(float, ToeIn, toeIn) P(float, Caster, caster) \
    P(double, Mass, mass) P(float, FrictionMultiplier, frictionMultiplier) P(float, TyrePressure, tyrePressure)
#define MATERIAL_PROPS(P) P(int, Type, type) P(float, WheelRollFric, rollFric) P(float, FrictionMultiplier, friction) \
    P(float, BumpMin, bumpMin) P(float, BumpMax, bumpMax) P(float, BumpScale, bumpScale)

#define FIELD(T, N, f) T f;

struct Car;

typedef struct {
    WHEEL_PROPS(FIELD) WHEEL_SETTERS(FIELD)
    struct Car *car;
    double width;
    Vec3 topPos;
    int hit; /* the last ray trace */
    Vec3d hitPos;
    Vec3 hitNormal;
    Material *material;
    Quat rotation; /* the pose from the last UpdateWheels */
    Vec3 position;
} Wheel;

typedef struct Car {
    CAR_PROPS(FIELD) CAR_SETTERS(FIELD)
    Wheel wheels[4];
    int front[2], rear[2];
    float steerAngle, turboPressure, gearRatios[MAX_GEARS + 1];
    int torqueSamples, clutchSamples;
    float torqueRpm[MAX_SAMPLES], torque[MAX_SAMPLES], clutchPedal[MAX_SAMPLES], clutchRemap[MAX_SAMPLES];
    RigidBodyDesc body;
    Plane alignPlane;
    int useAlignPlane;
    Vec3 totalForce, totalTorque;
} Car;

static Car **cars;
static int numCars, driftMode;

#define CAR_ACCESSORS(T, N, f) T CX_CarGet##N(Car *c) { return c->f; } void CX_CarSet##N(Car *c, T v) { c->f = v; }
#define CAR_SETTER(T, N, f) void CX_CarSet##N(Car *c, T v) { c->f = v; }
#define WHEEL_ACCESSORS(T, N, f) T CX_WheelGet##N(Wheel *w) { return w->f; } void CX_WheelSet##N(Wheel *w, T v) { w->f = v; }
#define WHEEL_SETTER(T, N, f) void CX_WheelSet##N(Wheel *w, T v) { w->f = v; }
/* Material sets come before Awake with a null pointer: they do nothing. */
#define MATERIAL_ACCESSORS(T, N, f) \
    T CX_MaterialGet##N(Material *m) { return m ? m->f : 0; } void CX_MaterialSet##N(Material *m, T v) { if (m) m->f = v; }

CAR_PROPS(CAR_ACCESSORS)
CAR_SETTERS(CAR_SETTER)
WHEEL_PROPS(WHEEL_ACCESSORS)
WHEEL_SETTERS(WHEEL_SETTER)
MATERIAL_PROPS(MATERIAL_ACCESSORS)

Material *CX_CreateMaterial(void) { return calloc(1, sizeof(Material)); }
void CX_DestroyMaterial(Material *m) { free(m); }

Car *CX_CreateCar(void)
{
    Car *c = calloc(1, sizeof(Car));
    c->active = 1;
    c->body.mass = 1;
    for (int i = 0; i < 4; ++i)
        c->wheels[i].car = c;
    for (int i = 0; i < 16; i += 5)
        c->body.localToWorld.m[i] = 1;
    return c;
}

void CX_DestroyCar(Car *c) { free(c); }

void CX_AddCar(Car *c)
{
    cars = realloc(cars, (numCars + 1) * sizeof(Car *));
    cars[numCars++] = c;
}

void CX_RemoveCar(Car *c)
{
    for (int i = 0; i < numCars; ++i)
        if (cars[i] == c)
            cars[i--] = cars[--numCars];
}

int CX_IsDriftMode(void) { return driftMode; }
void CX_SetDriftMode(int v) { driftMode = v; }

/* Each active car: with position integration the body moves by velocity * dt (and is projected on
   the align plane where that is on); the totals are the step's gravity impulse. */
void CX_Step(float dt)
{
    for (int i = 0; i < numCars; ++i)
    {
        Car *c = cars[i];
        float *p = c->body.localToWorld.m + 12;
        if (!c->active)
            continue;
        if (c->positionIntegration)
        {
            p[0] += c->body.velocity.x * dt;
            p[1] += c->body.velocity.y * dt;
            p[2] += c->body.velocity.z * dt;
            if (c->useAlignPlane)
            {
                Vec3 n = c->alignPlane.normal;
                float d = n.x * p[0] + n.y * p[1] + n.z * p[2] + c->alignPlane.distance;
                p[0] -= n.x * d;
                p[1] -= n.y * d;
                p[2] -= n.z * d;
            }
        }
        c->totalForce = (Vec3){ 0, -9.81f * c->body.mass * dt, 0 };
        c->totalTorque = (Vec3){ 0, 0, 0 };
    }
}

float CX_CarGetLoad(Car *c) { return (float)c->accel; }
float CX_CarGetLongAccel(Car *c) { return 0; }
int CX_CarGetIsShifting(Car *c) { return 0; }
int CX_CarGetIsEngineWorks(Car *c) { return c->ignition; }
float CX_CarGetSteerAngle(Car *c) { return c->steerAngle; }

void CX_CarGearUp(Car *c) { if (c->gear < c->numGears) c->gear++; }
void CX_CarGearDown(Car *c) { if (c->gear > -1) c->gear--; }
void CX_CarSteerAbsolute(Car *c, float steer, float lock) { c->steerAngle = steer * lock; }
void CX_CarSteerAssistent(Car *c, float steer, float lock, float dt) { c->steerAngle = steer * lock; }

void CX_CarSetFront(Car *c, int left, int right) { c->front[0] = left; c->front[1] = right; }
void CX_CarSetRear(Car *c, int left, int right) { c->rear[0] = left; c->rear[1] = right; }

void CX_CarSetFrontTyreType(Car *c, int type, float width, float profile)
{
    c->wheels[c->front[0]].width = c->wheels[c->front[1]].width = width;
}

void CX_CarSetRearTyreType(Car *c, int type, float width, float profile)
{
    c->wheels[c->rear[0]].width = c->wheels[c->rear[1]].width = width;
}

static int sampleCount(int n) { return n < 0 ? 0 : n < MAX_SAMPLES ? n : MAX_SAMPLES; }

static void setSample(float *xs, float *ys, int count, int i, float x, float y)
{
    if (i >= 0 && i < count)
    {
        xs[i] = x;
        ys[i] = y;
    }
}

void CX_CarSetEngineTorqueCurveNumSamples(Car *c, int n) { c->torqueSamples = sampleCount(n); }
void CX_CarSetEngineTorqueCurveSample(Car *c, int i, float rpm, float torque) { setSample(c->torqueRpm, c->torque, c->torqueSamples, i, rpm, torque); }
void CX_CarSetEngineTorqueCurveFinalize(Car *c) {}

void CX_CarSetEngineMaxTorque(Car *c, float torque, float rpm)
{
    c->torqueSamples = 1;
    CX_CarSetEngineTorqueCurveSample(c, 0, rpm, torque);
}

void CX_CarSetClutchMapCurveNumSamples(Car *c, int n) { c->clutchSamples = sampleCount(n); }
void CX_CarSetClutchMapCurveSample(Car *c, int i, float pedal, float remap) { setSample(c->clutchPedal, c->clutchRemap, c->clutchSamples, i, pedal, remap); }
void CX_CarSetClutchMapCurveFinalize(Car *c) {}

void CX_CarSetGearRatio(Car *c, int i, float ratio)
{
    if (i >= 0 && i <= MAX_GEARS)
        c->gearRatios[i] = ratio;
}

void CX_CarSetEngineTurboParams(Car *c, float pressure) { c->turboPressure = pressure; }

void CX_CarGetEngineTurboParams(Car *c, float *maxPressure, float *curPressure, float *blowOff)
{
    *maxPressure = c->turboPressure;
    *curPressure = *blowOff = 0;
}

/* Torque interpolated on the curve, held flat past its ends. */
void CX_CarGetDynoGraphAtRPM(Car *c, float rpm, float *torq, float *hp, float *whp)
{
    int n = c->torqueSamples, i = 0;
    while (i < n && c->torqueRpm[i] < rpm)
        ++i;
    if (n == 0)
        *torq = 0;
    else if (i == 0 || i == n)
        *torq = c->torque[i == 0 ? 0 : n - 1];
    else
        *torq = c->torque[i - 1] + (c->torque[i] - c->torque[i - 1]) * (rpm - c->torqueRpm[i - 1]) / (c->torqueRpm[i] - c->torqueRpm[i - 1]);
    *hp = *torq * rpm / 7121;
    *whp = *hp * (1 - c->transmissionLossCoef);
}

/* Per axis bounds.min + size * percent / 100 (x right, y up, z front); where "from wheels" is set,
   the enabled wheels' topPos range stands for the bounds. */
void CX_CarCalcCenterMassLocalSpace(Car *c, float right, int rightFromWheels, float front, int frontFromWheels, float up,
    const Bounds *b, Vec3 *result)
{
    float minX = b->center.x - b->extents.x, sizeX = 2 * b->extents.x;
    float minZ = b->center.z - b->extents.z, sizeZ = 2 * b->extents.z;
    float loX = INFINITY, hiX = -INFINITY, loZ = INFINITY, hiZ = -INFINITY;
    for (int i = 0; i < 4; ++i)
    {
        Vec3 p = c->wheels[i].topPos;
        if (!c->wheels[i].enabled)
            continue;
        loX = fminf(loX, p.x);
        hiX = fmaxf(hiX, p.x);
        loZ = fminf(loZ, p.z);
        hiZ = fmaxf(hiZ, p.z);
    }
    if (rightFromWheels && loX <= hiX)
    {
        minX = loX;
        sizeX = hiX - loX;
    }
    if (frontFromWheels && loZ <= hiZ)
    {
        minZ = loZ;
        sizeZ = hiZ - loZ;
    }
    result->x = minX + sizeX * right / 100;
    result->y = b->center.y - b->extents.y + 2 * b->extents.y * up / 100;
    result->z = minZ + sizeZ * front / 100;
}

/* Solid box. */
void CX_CarCalcInertia(Car *c, float mass, float x, float y, float z, Inertia *result)
{
    *result = (Inertia){ mass * (y * y + z * z) / 12, 0, 0, mass * (x * x + z * z) / 12, 0, mass * (x * x + y * y) / 12 };
}

void CX_CarSetRigidBody(Car *c, const RigidBodyDesc *desc) { c->body = *desc; }
void CX_CarGetRigidBody(Car *c, RigidBodyDesc *desc) { *desc = c->body; }

void CX_CarGetTotals(Car *c, Vec3 *forces, Vec3 *torques)
{
    *forces = c->totalForce;
    *torques = c->totalTorque;
}

void CX_CarSetAlignPlane(Car *c, const Plane *plane, int usePlane)
{
    c->alignPlane = *plane;
    c->useAlignPlane = usePlane;
}

Wheel *CX_CarGetWheel(Car *c, int i) { return &c->wheels[i]; }

double CX_WheelGetWidth(Wheel *w) { return w->width; }
void CX_WheelSetTopPos(Wheel *w, const Vec3 *v) { w->topPos = *v; }

static Vec3 transformPoint(const float *m, Vec3 p)
{
    return (Vec3){ m[0] * p.x + m[4] * p.y + m[8] * p.z + m[12], m[1] * p.x + m[5] * p.y + m[9] * p.z + m[13],
        m[2] * p.x + m[6] * p.y + m[10] * p.z + m[14] };
}

/* The ray runs from the top of the suspension down the body's up axis (column 1). */
int CX_WheelGetRayTracePoints(Wheel *w, Vec3d *start, Vec3d *finish)
{
    const float *m = w->car->body.localToWorld.m;
    Vec3 s = transformPoint(m, w->topPos);
    double len = w->maxSpringLen + w->radius;
    *start = (Vec3d){ s.x, s.y, s.z };
    *finish = (Vec3d){ s.x - m[4] * len, s.y - m[5] * len, s.z - m[6] * len };
    return w->enabled;
}

void CX_WheelSetRayTraceResult(Wheel *w, int hit, const Vec3d *position, const Vec3 *normal, Material *material)
{
    w->hit = hit;
    w->hitPos = *position;
    w->hitNormal = *normal;
    w->material = hit ? material : NULL;
}

Material *CX_WheelGetMaterial(Wheel *w) { return w->material; }

static Quat rotationOf(const float *m)
{
    float m00 = m[0], m11 = m[5], m22 = m[10], m10 = m[1], m01 = m[4], m20 = m[2], m02 = m[8], m21 = m[6], m12 = m[9];
    float t = m00 + m11 + m22, s;
    if (t > 0)
    {
        s = sqrtf(t + 1) * 2;
        return (Quat){ (m21 - m12) / s, (m02 - m20) / s, (m10 - m01) / s, s / 4 };
    }
    if (m00 > m11 && m00 > m22)
    {
        s = sqrtf(1 + m00 - m11 - m22) * 2;
        return (Quat){ s / 4, (m01 + m10) / s, (m02 + m20) / s, (m21 - m12) / s };
    }
    if (m11 > m22)
    {
        s = sqrtf(1 + m11 - m00 - m22) * 2;
        return (Quat){ (m01 + m10) / s, s / 4, (m12 + m21) / s, (m02 - m20) / s };
    }
    s = sqrtf(1 + m22 - m00 - m11) * 2;
    return (Quat){ (m02 + m20) / s, (m12 + m21) / s, s / 4, (m10 - m01) / s };
}

/* Wheel pose: the hit point raised by the radius, else the ray start lowered by the spring length;
   the body's rotation. */
void CX_CarUpdateWheels(Car *c, const Mat4 *localToWorld)
{
    const float *m = localToWorld->m;
    Quat rotation = rotationOf(m);
    for (int i = 0; i < 4; ++i)
    {
        Wheel *w = &c->wheels[i];
        Vec3 s = transformPoint(m, w->topPos);
        if (w->hit)
            s = (Vec3){ w->hitPos.x + m[4] * w->radius, w->hitPos.y + m[5] * w->radius, w->hitPos.z + m[6] * w->radius };
        else
            s = (Vec3){ s.x - m[4] * w->maxSpringLen, s.y - m[5] * w->maxSpringLen, s.z - m[6] * w->maxSpringLen };
        w->position = s;
        w->rotation = rotation;
    }
}

void CX_WheelGetRotationAndPosition(Wheel *w, Quat *rotation, Vec3 *position)
{
    *rotation = w->rotation;
    *position = w->position;
}
