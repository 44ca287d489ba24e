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
        Assert.Equal(1500 * (1.2f * 1.2f + 4.4f * 4.4f) / 12, body.inertiaTensor.x, 2);
        Assert.Equal(0.317, car.GetWheel(WheelIndex.RearRight).radius, 3);
        var accessor = car.RearLeftWheel.GetComponent<WheelAccessor>();
        Assert.Same(car, accessor.Car);
        Assert.Equal(WheelIndex.RearLeft, accessor.WheelIndex);

        car.SetWheel(WheelIndex.FrontLeft, null);
        Assert.False(car.GetWheel(WheelIndex.FrontLeft).enabled);
        Assert.True(car.GetWheel(WheelIndex.FrontRight).enabled);
    }
}
