// Stand-in for the Sphero robot SDK's messenger and its messages (a Bluetooth device, not rebuilt).
// It raises NotificationReceived (Connected, ConnectionFailed, Disconnected) and AsyncDataReceived
// (sensor frames) only for what SpheroProvider's own driving calls (see SpheroProvider.cs) or the
// game's connect and disconnect requests cause; it never invents robots or readings.
using System;

public class SpheroDeviceMessenger
{
    static readonly SpheroDeviceMessenger _shared = new SpheroDeviceMessenger();

    public static SpheroDeviceMessenger SharedInstance { get { return _shared; } }

    public class MessengerEventArgs : EventArgs
    {
        public SpheroDeviceMessage Message { get; private set; }

        public MessengerEventArgs(SpheroDeviceMessage message)
        {
            Message = message;
        }
    }

    public event EventHandler<MessengerEventArgs> NotificationReceived;
    public event EventHandler<MessengerEventArgs> AsyncDataReceived;

    internal void Notify(Sphero robot, SpheroDeviceNotification.SpheroNotificationType type)
    {
        EventHandler<MessengerEventArgs> handler = NotificationReceived;
        if (handler != null) handler(this, new MessengerEventArgs(new SpheroDeviceNotification(robot.RobotID, type)));
    }

    internal void SendSensors(Sphero robot, float x, float y, float z)
    {
        SpheroDeviceSensorsData frame = new SpheroDeviceSensorsData();
        frame.AccelerometerData.Normalized = new SpheroAccelerometerData.Axes(x, y, z);
        SpheroDeviceSensorsAsyncData message = new SpheroDeviceSensorsAsyncData(robot.RobotID, new[] { frame });
        EventHandler<MessengerEventArgs> handler = AsyncDataReceived;
        if (handler != null) handler(this, new MessengerEventArgs(message));
    }

    internal void ClearHandlers()
    {
        NotificationReceived = null;
        AsyncDataReceived = null;
    }
}

public class SpheroDeviceMessage
{
    public string RobotID { get; private set; }

    protected SpheroDeviceMessage(string robotId)
    {
        RobotID = robotId;
    }
}

public class SpheroDeviceNotification : SpheroDeviceMessage
{
    public enum SpheroNotificationType
    {
        Connected,
        ConnectionFailed,
        Disconnected
    }

    public SpheroNotificationType NotificationType { get; private set; }

    public SpheroDeviceNotification(string robotId, SpheroNotificationType type) : base(robotId)
    {
        NotificationType = type;
    }
}

/// <summary>
/// One packet of sensor frames; the stand-in sends one frame per SendAccelerometer call.
/// </summary>
public class SpheroDeviceSensorsAsyncData : SpheroDeviceMessage
{
    public SpheroDeviceSensorsData[] Frames { get; private set; }

    public SpheroDeviceSensorsAsyncData(string robotId, SpheroDeviceSensorsData[] frames) : base(robotId)
    {
        Frames = frames;
    }
}

public class SpheroDeviceSensorsData
{
    public SpheroAccelerometerData AccelerometerData = new SpheroAccelerometerData();
}

public class SpheroAccelerometerData
{
    public struct Axes
    {
        public float X;
        public float Y;
        public float Z;

        public Axes(float x, float y, float z)
        {
            X = x;
            Y = y;
            Z = z;
        }
    }

    /// <summary>
    /// Acceleration in g along the robot's axes.
    /// </summary>
    public Axes Normalized;
}
