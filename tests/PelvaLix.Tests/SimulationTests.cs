/*
 * Tests drive the shared simulator singleton one step at a time and check the car and wheel state
 * it produces. Each test builds a car with CarTests.MakeCar, sets up its state, calls Step, then
 * asserts positions, velocities or surface materials against numbers worked out from the step
 * length.
 */
using PelvaLix;
using UnityEngine;
using Xunit;
using Material = PelvaLix.Material;
using Object = UnityEngine.Object;

public class SimulationTests
{
    /// <summary>
    /// One fixed step and one frame, as the host calls them.
    /// </summary>
    static void Step()
    {
        Simulator.Instance.SendMessage("FixedUpdate");
        Simulator.Instance.SendMessage("Update");
    }

    [Fact]
    public void PositionIntegrationMovesCarAndWheelsWhileEnabled()
    {
        var car = CarTests.MakeCar(Vector3.zero);
        car.Velocity = new Vector3(0, 0, 10);
        car.CopyFromRigidbody();
        car.PositionIntegration = true;

        Step();
        // 0.2 is the speed of 10 times one fixed step, so this expects a step of 0.02 s.
        Assert.Equal(0.2f, car.transform.position.z, 4);
        Assert.Equal(1.5f, car.FrontLeftWheel.position.z, 4);

        car.enabled = false;
        Step();
        car.enabled = true;
        Step();
        // Three steps have run, but z is only 0.4, so the step taken while the car was disabled
        // moved nothing.
        Assert.Equal(0.4f, car.transform.position.z, 4);
    }

    [Fact]
    public void WithoutPositionIntegrationGravityComesAsImpulse()
    {
        var car = CarTests.MakeCar(Vector3.zero);

        Step();

        // With no ground under the car, one step adds gravity times the step length to the
        // vertical speed.
        Assert.Equal(-9.81f * Time.fixedDeltaTime, car.Velocity.y, 4);
    }

    [Fact]
    public void WheelsTouchTheGroundMaterial()
    {
        var ground = new GameObject("ground");
        ground.layer = 3;
        ground.transform.position = new Vector3(100, -0.5f, 0);
        ground.AddComponent<BoxCollider>().size = new Vector3(10, 1, 10);
        ground.AddComponent<Material>().surfaceType = SurfaceType.Grass;
        var car = CarTests.MakeCar(new Vector3(100, 0, 0));
        var wheel = car.GetWheel(WheelIndex.FrontLeft);

        // The mask 1 << 3 selects layer 3, which is the ground's layer, so the wheel rays hit the
        // grass box.
        car.SetRayTracer(new DefaultRayTracer(1 << 3));
        Step();
        Assert.Equal(SurfaceType.Grass, wheel.material.surfaceType);
        Assert.Equal(0.1f, wheel.material.rollFriction);
        Assert.Equal(0.317f, car.FrontLeftWheel.position.y, 3);

        car.SetSurfaceMaterial(2, 0.5f);
        Step();
        Assert.Equal(2, wheel.material.friction);
        car.SetSurfaceMaterial(3, 0.5f);
        // The car's own Material is checked with no Step in between, so SetSurfaceMaterial changes
        // it at once.
        Assert.Equal(3, car.GetComponent<Material>().friction);

        car.SetRayTracer(new DefaultRayTracer(1 << 4));
        Step();
        // The mask 1 << 4 no longer includes the ground's layer, so nothing is hit and the wheel
        // has no material.
        Assert.Null(wheel.material);
        Object.Destroy(ground);
    }

    [Fact]
    public void VerifiableStartFacesXAndStaysOnAlignPlane()
    {
        var car = CarTests.MakeCar(new Vector3(5, 1, 5));
        var body = car.GetRigidbody;

        car.InitVerifiableInitialState();
        car.CopyToRigidbody();
        Assert.True(body.isKinematic);
        Assert.True(car.PositionIntegration);
        Assert.Equal(Vector3.zero, car.transform.position);
        // Turning local +Z by the car's rotation gives x equal to 1, so the car faces +X.
        Assert.Equal(1, (car.transform.rotation * new Vector3(0, 0, 1)).x, 4);

        body.velocity = new Vector3(10, 0, 5);
        body.inertiaTensor = new Vector3(1, 2, 3);
        car.CopyFromRigidbody();
        Step();
        Assert.Equal(0.2f, car.transform.position.x, 4);
        // The body was given 5 along z, yet z stays 0, so the car is kept on its align plane.
        Assert.Equal(0, car.transform.position.z, 4);
        Assert.Equal(new Vector3(1, 2, 3), body.inertiaTensor);
    }
}
