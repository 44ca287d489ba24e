// Plays Unity's part: builds a scene, then runs fixed steps and frames as the engine would.
using System;
using PelvaLix;
using UnityEngine;
using Material = PelvaLix.Material;
using Object = UnityEngine.Object;

var ground = new GameObject("ground");
// Layer 8 is the only layer in the mask given to DefaultRayTracer below, so wheel rays can hit
// this box and nothing else.
ground.layer = 8;
ground.transform.position = new Vector3(0, -0.5f, 0);
ground.AddComponent<BoxCollider>().size = new Vector3(1000, 1, 1000);
ground.AddComponent<Material>().surfaceType = SurfaceType.Grass;

var car = new GameObject("car").AddComponent<Car>();
for (var i = 0; i < 4; ++i)
{
    var wheel = new GameObject("wheel").transform;
    wheel.parent = car.transform;
    // Even i places the wheel on the left (x = -0.8) and i below 2 places it at the front (z =
    // 1.3). So i = 0 gives (-0.8, 0.3, 1.3) and i = 3 gives (0.8, 0.3, -1.3), which matches the
    // WheelIndex order FrontLeft, FrontRight, RearLeft, RearRight that the cast relies on.
    wheel.localPosition = new Vector3(i % 2 == 0 ? -0.8f : 0.8f, 0.3f, i < 2 ? 1.3f : -1.3f);
    wheel.gameObject.AddComponent<WheelAccessor>();
    car.SetWheel((WheelIndex)i, wheel);
}
// 1 << 8 is 256, a mask that holds layer 8 alone.
car.SetRayTracer(new DefaultRayTracer(1 << ground.layer));

car.Ignition = true;
car.Gear = 1;
car.Accelerate = 0.5;
car.SetSteer(0.2f, false);
car.Velocity = new Vector3(0, 0, 10);
car.CopyFromRigidbody();
car.PositionIntegration = true;

var frontLeft = car.FrontLeftWheel.GetComponent<WheelAccessor>();
for (var step = 1; step <= 100; ++step)
{
    Simulator.Instance.SendMessage("FixedUpdate");
    Simulator.Instance.SendMessage("Update");
    // Prints four times, at steps 25, 50, 75 and 100.
    if (step % 25 == 0)
    {
        var surface = frontLeft.Car.GetWheel(frontLeft.WheelIndex).material;
        Console.WriteLine($"t={step * Time.fixedDeltaTime:F2}s position={car.transform.position} " +
            $"speed={car.SpeedKmh:F1} km/h rpm={car.Rpm} steer={car.GetSteer():F2} surface={surface?.surfaceType}");
    }
}

Object.Destroy(car.gameObject);
