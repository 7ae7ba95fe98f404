/*
 * Checks the flight rules of an Aircraft that has only a rudder child and no level around it. The
 * constructor registers and loads a scene that builds the plane at height 0.3. It then hooks
 * counters onto the static OnTakeOff, OnLanded and OnCrash. The hooks must come after the GameTest
 * base constructor, which runs first and sets those statics to null. Each test sets the throttle
 * or calls a method, moves game time on with Engine.Run or Engine.Step, and then reads the plane's
 * position and heading.
 */
using UnityEngine;
using Xunit;

/// <summary>The flight rules, on an aircraft alone in a bare room.</summary>
public class AircraftTests : GameTest
{
    Aircraft m_aircraft;
    int m_takeOffs, m_landings, m_crashes;

    public AircraftTests()
    {
        // The builder runs only when the scene loads, so m_aircraft is assigned by the Load call
        // below and not before.
        Engine.Register("Bare", () =>
        {
            var plane = new GameObject("Plane");
            plane.transform.position = new Vector3(0, 0.3f, 0);
            m_aircraft = plane.AddComponent<Aircraft>();
            m_aircraft.Rudder = new GameObject("Rudder").transform;
        });
        Engine.Load("Bare");
        Aircraft.OnTakeOff = () => m_takeOffs++;
        Aircraft.OnLanded = () => m_landings++;
        Aircraft.OnCrash = () => m_crashes++;
    }

    Vector3 Position => m_aircraft.transform.position;
    float Heading => m_aircraft.transform.rotation.eulerAngles.y;

    void Fly(float throttle, float seconds)
    {
        m_aircraft.SetThrottle(throttle);
        Engine.Run(seconds);
    }

    [Fact]
    public void TakesOffOnceClimbsAndLandsAtTheHeightItTookOffFrom()
    {
        // Four seconds at full throttle must give exactly one take-off and a height above 2.
        Fly(1, 4);
        Assert.Equal(1, m_takeOffs);
        Assert.True(Position.y > 2);
        // With the throttle at zero it must land back at 0.3, its spawn height, and one more
        // second must not move it.
        Fly(0, 10);
        Assert.Equal(1, m_landings);
        Assert.Equal(0.3f, Position.y, 3);
        Vector3 landed = Position;
        Engine.Run(1);
        Assert.Equal(landed, Position);
    }

    [Fact]
    public void StickRightTurnsRightWhileFakeRudderOnlyMovesTheRudderPart()
    {
        Fly(1, 2);
        m_aircraft.FakeRudder(0);
        Engine.Run(1);
        Assert.Equal(0, Heading, 3);
        Assert.Equal(30, m_aircraft.Rudder.rotation.eulerAngles.y, 1);
        // HUDManager sends 1 - stick x, so the stick right gives a low rudder.
        m_aircraft.SetRudder(0);
        Engine.Run(1);
        Assert.InRange(Heading, 30, 90);
        Assert.True(Position.x > 0);
    }

    [Fact]
    public void ABumpSlowsItACrashStopsItOnceAndRestartPutsItAtRest()
    {
        // The move along z in one frame before Collision is the reference, so a 0.1 step must be
        // followed by a step between 0.04 and 0.06.
        Fly(1, 3);
        float before = Position.z;
        Engine.Step();
        float step = Position.z - before;
        m_aircraft.Collision();
        before = Position.z;
        Engine.Step();
        Assert.InRange(Position.z - before, step * 0.4f, step * 0.6f);

        // The second Crash must not be counted again, and throttle after a crash must not move the
        // plane.
        m_aircraft.Crash();
        m_aircraft.Crash();
        Assert.Equal(1, m_crashes);
        Vector3 crashed = Position;
        Fly(1, 1);
        Assert.Equal(crashed, Position);

        // Restart leaves the plane where it crashed and at rest, yet the next take-off counts as
        // the second.
        m_aircraft.Restart();
        Engine.Run(1);
        Assert.Equal(crashed, Position);
        Fly(1, 3);
        Assert.Equal(2, m_takeOffs);
    }
}
