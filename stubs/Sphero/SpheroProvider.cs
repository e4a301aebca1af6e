// Stand-in for the Sphero robot SDK's provider and robot (a Bluetooth device, not rebuilt). It decides
// nothing for the game: Bluetooth is off and no robot is paired until the player or a test says
// otherwise. A connection attempt the game starts is settled on the next frame (or the next
// SpheroProvider.DeliverPending call): the robot comes online and a Connected notification is sent,
// or, after FailNextConnection or with Bluetooth off, a ConnectionFailed notification is sent. What a
// robot is told (LED colour, back light, streaming settings) stays readable on the Sphero object.
//
// Driven by the player or a test through these static methods:
//   SpheroProvider.SetAdapterEnabled(bool)   Bluetooth on or off (off drops connected robots)
//   SpheroProvider.AddPairedRobot(name)      a robot paired with the device; returns it
//   SpheroProvider.RemovePairedRobot(name)   the robot is unpaired
//   SpheroProvider.FailNextConnection()      the next connection attempt fails
//   SpheroProvider.SendAccelerometer(x,y,z)  one accelerometer frame from the streaming robot
//   SpheroProvider.SendDisconnect(name)      a robot (null: every connected one) drops out
//   SpheroProvider.DeliverPending()          settles pending attempts now, without a frame
//   SpheroProvider.Reset()                   forgets everything, for tests
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The streaming mask bits, as the robot takes them; the stand-in stores the value as given.
/// </summary>
[Flags]
public enum SpheroDataStreamingMask : ulong
{
    None = 0
}

public class SpheroDeviceInfo
{
    public string Name { get; internal set; }
}

/// <summary>
/// One robot. Commands are heard only while it is online; they are kept for a test to read.
/// </summary>
public class Sphero
{
    public enum Connection_State
    {
        DISCONNECTED,
        CONNECTING,
        ONLINE_AND_AVAILABLE
    }

    public Connection_State ConnectionState { get; set; }
    public SpheroDeviceInfo DeviceInfo { get; private set; }
    public string RobotID { get; private set; }

    // What the robot was told (readable by a test).
    public Color LEDColor { get; private set; }
    public float BackLEDBrightness { get; private set; }
    public bool StreamingEnabled { get; private set; }
    public ushort StreamingDivisor { get; private set; }
    public ushort StreamingPacketFrames { get; private set; }
    public SpheroDataStreamingMask StreamingMask { get; private set; }

    internal Sphero(string name, string robotId)
    {
        DeviceInfo = new SpheroDeviceInfo { Name = name };
        RobotID = robotId;
        LEDColor = Color.black;
    }

    bool Online { get { return ConnectionState == Connection_State.ONLINE_AND_AVAILABLE; } }

    public void EnableControllerStreaming(ushort divisor, ushort packetFrames, SpheroDataStreamingMask mask)
    {
        if (!Online) return;
        StreamingEnabled = true;
        StreamingDivisor = divisor;
        StreamingPacketFrames = packetFrames;
        StreamingMask = mask;
    }

    public void DisableControllerStreaming()
    {
        if (Online) StreamingEnabled = false;
    }

    public void SetBackLED(float brightness)
    {
        if (Online) BackLEDBrightness = brightness;
    }

    public void SetRGBLED(float red, float green, float blue)
    {
        if (Online) LEDColor = new Color(red, green, blue, 1f);
    }

    internal void Drop()
    {
        ConnectionState = Connection_State.DISCONNECTED;
        StreamingEnabled = false;
    }
}

public class SpheroProvider
{
    static readonly SpheroProvider _shared = new SpheroProvider();
    static readonly List<Sphero> _paired = new List<Sphero>();
    static readonly List<Action> _pending = new List<Action>();
    static bool _adapterEnabled;
    static bool _failNext;
    static int _robotCount;
    static SpheroPump _pump;

    Sphero[] _found = new Sphero[0];

    public static SpheroProvider GetSharedProvider() { return _shared; }

    /// <summary>
    /// The robots the last FindRobots saw paired with the device.
    /// </summary>
    public Sphero[] PairedSpheros { get { return _found; } }

    public bool IsAdapterEnabled() { return _adapterEnabled; }

    public void FindRobots()
    {
        _found = _adapterEnabled ? _paired.ToArray() : new Sphero[0];
    }

    public string[] GetRobotNames()
    {
        return Array.ConvertAll(_found, s => s.DeviceInfo.Name);
    }

    public Sphero[] GetConnectedSpheros()
    {
        return _paired.FindAll(s => s.ConnectionState == Sphero.Connection_State.ONLINE_AND_AVAILABLE).ToArray();
    }

    public Sphero GetConnectingSphero()
    {
        return _paired.Find(s => s.ConnectionState == Sphero.Connection_State.CONNECTING);
    }

    public Sphero GetSphero(string robotId)
    {
        return _paired.Find(s => s.RobotID == robotId);
    }

    /// <summary>
    /// Starts connecting to the found robot at row (past the end throws); the result is a
    /// notification on the next frame.
    /// </summary>
    public void Connect(int row)
    {
        Sphero robot = _found[row];
        bool fail = _failNext || !_adapterEnabled;
        _failNext = false;
        robot.ConnectionState = Sphero.Connection_State.CONNECTING;
        Later(() =>
        {
            if (robot.ConnectionState != Sphero.Connection_State.CONNECTING) return;
            if (fail || !_adapterEnabled || !_paired.Contains(robot))
            {
                robot.Drop();
                Debug.Log("Sphero: connection to " + robot.DeviceInfo.Name + " failed");
                SpheroDeviceMessenger.SharedInstance.Notify(robot, SpheroDeviceNotification.SpheroNotificationType.ConnectionFailed);
            }
            else
            {
                robot.ConnectionState = Sphero.Connection_State.ONLINE_AND_AVAILABLE;
                Debug.Log("Sphero: connected to " + robot.DeviceInfo.Name);
                SpheroDeviceMessenger.SharedInstance.Notify(robot, SpheroDeviceNotification.SpheroNotificationType.Connected);
            }
        });
    }

    /// <summary>
    /// Drops every connected or connecting robot now; their Disconnected notifications follow on the
    /// next frame.
    /// </summary>
    public void DisconnectSpheros()
    {
        foreach (Sphero robot in _paired.ToArray())
        {
            if (robot.ConnectionState == Sphero.Connection_State.DISCONNECTED) continue;
            robot.Drop();
            Later(() => SpheroDeviceMessenger.SharedInstance.Notify(robot, SpheroDeviceNotification.SpheroNotificationType.Disconnected));
        }
    }

    // ---- the player's and tests' own calls

    public static void SetAdapterEnabled(bool enabled)
    {
        _adapterEnabled = enabled;
        if (!enabled) SendDisconnect(null);
    }

    public static Sphero AddPairedRobot(string name)
    {
        Sphero robot = new Sphero(name, "sphero-" + (++_robotCount));
        _paired.Add(robot);
        return robot;
    }

    public static void RemovePairedRobot(string name)
    {
        Sphero robot = _paired.Find(s => s.DeviceInfo.Name == name);
        if (robot == null) return;
        SendDisconnect(name);
        _paired.Remove(robot);
    }

    public static void FailNextConnection() { _failNext = true; }

    /// <summary>
    /// One frame of normalized accelerometer readings (in g) from the first connected robot that is
    /// streaming, delivered now; false (nothing sent) when no robot is streaming.
    /// </summary>
    public static bool SendAccelerometer(float x, float y, float z)
    {
        Sphero robot = _paired.Find(s => s.ConnectionState == Sphero.Connection_State.ONLINE_AND_AVAILABLE && s.StreamingEnabled);
        if (robot == null) return false;
        SpheroDeviceMessenger.SharedInstance.SendSensors(robot, x, y, z);
        return true;
    }

    /// <summary>
    /// The named robot (null: every connected one) drops out; a Disconnected notification is sent now.
    /// </summary>
    public static void SendDisconnect(string name)
    {
        foreach (Sphero robot in _paired.ToArray())
        {
            // A robot still connecting fails when its attempt is settled.
            if (robot.ConnectionState != Sphero.Connection_State.ONLINE_AND_AVAILABLE) continue;
            if (name != null && robot.DeviceInfo.Name != name) continue;
            robot.Drop();
            SpheroDeviceMessenger.SharedInstance.Notify(robot, SpheroDeviceNotification.SpheroNotificationType.Disconnected);
        }
    }

    /// <summary>
    /// Settles what is pending (connection results, disconnect notifications) now; each frame does it.
    /// </summary>
    public static void DeliverPending()
    {
        while (_pending.Count > 0)
        {
            Action next = _pending[0];
            _pending.RemoveAt(0);
            next();
        }
    }

    public static void Reset()
    {
        _paired.Clear();
        _pending.Clear();
        _shared._found = new Sphero[0];
        _adapterEnabled = false;
        _failNext = false;
        SpheroDeviceMessenger.SharedInstance.ClearHandlers();
    }

    static void Later(Action action)
    {
        _pending.Add(action);
        if (_pump == null)
        {
            // A hidden object kept across scenes runs DeliverPending each frame.
            bool assetMode = Engine.AssetMode;
            Engine.AssetMode = false;
            GameObject go = new GameObject("!SpheroSDK");
            _pump = go.AddComponent<SpheroPump>();
            GameObject.DontDestroyOnLoad(go);
            Engine.AssetMode = assetMode;
        }
    }
}

internal sealed class SpheroPump : MonoBehaviour
{
    void Update()
    {
        SpheroProvider.DeliverPending();
    }
}
