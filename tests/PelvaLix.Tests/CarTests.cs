using PelvaLix;
using UnityEngine;
using Xunit;
using Material = PelvaLix.Material;

// The Unity stand-in, the Simulator and the native stand-in are shared by all tests.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

public class CarTests
{
    /// <summary>
    /// A car as a scene holds it: four wheel children, each with a WheelAccessor.
    /// </summary>
    internal static Car MakeCar(Vector3 position)
    {
        var go = new GameObject("car");
        go.transform.position = position;
        var car = go.AddComponent<Car>();
        for (var i = 0; i < 4; ++i)
        {
            var wheel = new GameObject("wheel").transform;
            wheel.parent = go.transform;
            // Even indices go to negative x and the first two to positive z: index 0 lands at
            // (-0.8, 0.3, 1.3), index 3 at (0.8, 0.3, -1.3).
            wheel.localPosition = new Vector3(i % 2 == 0 ? -0.8f : 0.8f, 0.3f, i < 2 ? 1.3f : -1.3f);
            wheel.gameObject.AddComponent<WheelAccessor>();
            car.SetWheel((WheelIndex)i, wheel);
        }
        return car;
    }

    [Fact]
    public void SetUpLinksBodyAndWheels()
    {
        var car = MakeCar(Vector3.zero);
        var body = car.GetComponent<Rigidbody>();

        Assert.Equal(1500, body.mass);
        Assert.False(body.useGravity);
        // Box inertia about x from height 1.2 and length 4.4: 1500 × (1.44 + 19.36) / 12 = 2600.
        Assert.Equal(1500 * (1.2f * 1.2f + 4.4f * 4.4f) / 12, body.inertiaTensor.x, 2);
        Assert.Equal(0.317, car.GetWheel(WheelIndex.RearRight).radius, 3);
        var accessor = car.RearLeftWheel.GetComponent<WheelAccessor>();
        Assert.Same(car, accessor.Car);
        Assert.Equal(WheelIndex.RearLeft, accessor.WheelIndex);

        // Passing null for one wheel disables only that native wheel; the others stay enabled.
        car.SetWheel(WheelIndex.FrontLeft, null);
        Assert.False(car.GetWheel(WheelIndex.FrontLeft).enabled);
        Assert.True(car.GetWheel(WheelIndex.FrontRight).enabled);
    }

    [Fact]
    public void DriveSteersShiftsAndReadsSpeed()
    {
        var car = MakeCar(Vector3.zero);

        car.SetSteer(0.5f, false);
        Assert.Equal(0.5f, car.GetSteer(), 4);
        car.SetSteer(-0.25f, true);
        Assert.Equal(-0.25f, car.GetSteer(), 4);

        // From 4, two GearUp calls must land on NumGears; from 0, two GearDown calls stop at -1.
        car.Gear = 4;
        car.GearUp();
        car.GearUp();
        Assert.Equal(car.NumGears, car.Gear);
        car.Gear = 0;
        car.GearDown();
        car.GearDown();
        Assert.Equal(-1, car.Gear);

        car.Velocity = new Vector3(0, 0, 10);
        // 10 m/s × 3.6 = 36 km/h, and 36 / 1.609344 ≈ 22.37 mph.
        Assert.Equal(36, car.SpeedKmh, 3);
        Assert.Equal(22.37f, car.SpeedMph, 2);
    }

    [Fact]
    public void TuneThroughCarDesc()
    {
        var car = MakeCar(Vector3.zero);
        var desc = car.GetCarDesc();
        // GetCarDesc gives a copy: changing its mass or its gears array leaves the rigidbody at
        // 1500 and the stored first gear at 3.5.
        desc.weight.mass = 900;
        desc.gearBox.gears[0] = 9;
        Assert.Equal(1500, car.GetRigidbody.mass);
        Assert.Equal(3.5f, car.GetCarDesc().gearBox.gears[0]);

        // A round trip through GetCarDesc and SetCarDesc keeps 5000, so this property writes the
        // state GetCarDesc reads.
        car.GearBoxUpLimitRpm = 5000;
        car.SetCarDesc(car.GetCarDesc());
        Assert.Equal(5000, car.GearBoxUpLimitRpm);

        float maxPressure;
        // The pressure is kept while the engine is not turbo charged, but reported as a maximum of
        // 0 until EngineTurboCharged is set.
        car.EngineTurboPressure = 1.5f;
        car.GetEngineTurboParams(out maxPressure, out _, out _);
        Assert.Equal(0, maxPressure);
        Assert.Equal(1.5f, car.EngineTurboPressure);
        car.EngineTurboCharged = true;
        car.GetEngineTurboParams(out maxPressure, out _, out _);
        Assert.Equal(1.5f, maxPressure);

        float torque, hp;
        car.GetDynoGraphAtRpm(4500, out torque, out _, out _);
        Assert.Equal(300, torque);
        desc = car.GetCarDesc();
        desc.engine.torqueCurveSamples = new[]
        {
            new CarDesc.TorqueCurveSample { rpm = 1000, torque = 100 },
            new CarDesc.TorqueCurveSample { rpm = 3000, torque = 300 }
        };
        car.SetCarDesc(desc);
        // Halfway between the samples at 1000 and 3000 rpm the torque is 200, and hp is 200 × 2000
        // / 7121 ≈ 56.17.
        car.GetDynoGraphAtRpm(2000, out torque, out hp, out _);
        Assert.Equal(200, torque);
        Assert.Equal(200 * 2000 / 7121f, hp, 3);
    }

    [Fact]
    public void GizmosMarkCentreOfMassAndBounds()
    {
        var car = MakeCar(Vector3.zero);
        var desc = car.GetCarDesc();
        // With 60% on the front axle, the centre of mass sits at -2.2 + 4.4 × 0.6 = 0.44 along the
        // 4.4 length.
        desc.weight.frontPercent = 60;
        car.SetCarDesc(desc);

        // drawn is static, so it is cleared first to make indices 0 and 1 this car's shapes.
        Gizmos.drawn.Clear();
        car.SendMessage("OnDrawGizmos");

        Assert.Equal("WireSphere", Gizmos.drawn[0].shape);
        Assert.Equal(-2.2f + 4.4f * 0.6f, Gizmos.drawn[0].center.z, 4);
        Assert.Equal(car.GetRigidbody.centerOfMass.z, Gizmos.drawn[0].center.z, 4);
        Assert.Equal(("WireCube", new Vector3(0, 0.6f, 0), new Vector3(1.8f, 1.2f, 4.4f)), Gizmos.drawn[1]);
    }
}
