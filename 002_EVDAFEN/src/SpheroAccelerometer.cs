/*
 * Turns a robot's accelerometer stream into a smoothed tilt vector in position, through a lazily
 * created singleton that survives scene loads. A connection, reported by
 * SpheroConnectScreen.SpheroConnected or by a Connected notification, leads to TryConnect.
 * TryConnect picks the first connected robot, enables streaming and subscribes
 * ReceiveAsyncMessage. That handler only stores the latest message, and HandleEvents, run from
 * Update and FixedUpdate, consumes it. Pausing the app tears down streaming and the connection;
 * resuming searches again and retries TryConnect every 30 frames, up to 10 times.
 */
using System;
using UnityEngine;

public class SpheroAccelerometer : MonoBehaviour
{
    public static SpheroAccelerometer _instance;
    private bool ObservingDataStreaming = false;
    private bool CheckForSpheroConnection = false;
    private Sphero connectedSphero;
    private static SpheroProvider SpheroProvider = null;
    public Vector3 rawSphero = Vector3.zero;
    public Vector3 position = Vector3.zero;
    private int failedTries = 0;
    //The notification we use to check state
    private SpheroDeviceSensorsAsyncData message = null;

    public static SpheroAccelerometer Instance
    {
        get
        {
            // First access builds the persistent object and fetches the shared provider that the
            // instance methods call.
            if (_instance == null)
            {
                SpheroProvider = SpheroProvider.GetSharedProvider();
                GameObject go = new GameObject("!SpheroAccelerometer");
                _instance = go.AddComponent<SpheroAccelerometer>();
                GameObject.DontDestroyOnLoad(go);
            }
            return _instance;
        }
    }

    public static bool GetIsConnected()
    {        
        return Instance.connectedSphero != null && Instance.connectedSphero.ConnectionState == Sphero.Connection_State.ONLINE_AND_AVAILABLE;
    }

    public void Disconnect()
    {
        if (!BuildSettings.Current.SpheroEnabled) return;
        if (SpheroProvider != null)
        {
            SpheroProvider.DisconnectSpheros();
            CheckForSpheroConnection = false;
        }
    }

    void Awake() {
        SpheroConnectScreen.SpheroConnected +=OnSpheroConnected;   
    }

    private void OnSpheroConnected() {
        // Removing before adding keeps a repeated connect from subscribing the handler twice.
        SpheroDeviceMessenger.SharedInstance.NotificationReceived -= ReceiveNotificationMessage;
        SpheroDeviceMessenger.SharedInstance.NotificationReceived += ReceiveNotificationMessage;
        ObservingDataStreaming = true;
        TryConnect();
    }
   
    void FixedUpdate() {
        if(!BuildSettings.Current.SpheroEnabled)
            return;
        HandleEvents();
    }

    void HandleEvents() {
        if(message == null)
            return;
   
        // Only the first frame of the newest message is used. Clearing message means each message
        // is applied once, even though both Update and FixedUpdate call this.
        SpheroDeviceSensorsData sensorsData = message.Frames[0];
        this.message = null;    
        rawSphero = new Vector3(sensorsData.AccelerometerData.Normalized.X, sensorsData.AccelerometerData.Normalized.Y, 0);
        // Doubles the tilt and caps its length at 1: a reading of length 0.3 becomes 0.6 in the
        // same direction, and one of 0.7 becomes 1.
        rawSphero = rawSphero.normalized * Mathf.Min(1, rawSphero.magnitude * 2);
        // Moves a fraction deltaTime*15 of the way toward the target on each call, which is about
        // a quarter of the gap at 60 frames per second.
        position = Vector3.Lerp(position, rawSphero, Time.deltaTime * 15);
	
    }

	// Update frame
	void Update () {
        if(!BuildSettings.Current.SpheroEnabled)
            return;
        // Starts listening once the connect screen reports a robot; this also covers the resume
        // path, which clears ObservingDataStreaming.
        if(!ObservingDataStreaming && SpheroConnectScreen.HasConnectedRobot) {
            SpheroDeviceMessenger.SharedInstance.NotificationReceived += ReceiveNotificationMessage;
            ObservingDataStreaming = true;            
            failedTries = 0;
            Debug.Log(this.name + " ObservingDataStreaming");
        }

        // Polls every 30th frame while a connection is still wanted. After 10 attempts polling
        // stops until a resume or a Connected notification resets failedTries.
        if(CheckForSpheroConnection && Time.frameCount % 30 == 0 && failedTries < 10) {
            TryConnect();
            failedTries++;
        }
        HandleEvents();
    }

    protected void TryConnect() {
        // Without the adapter nothing happens. A throwing GetConnectedSpheros leaves the array
        // null, so CheckForSpheroConnection stays set for the next poll.
        if(!SpheroProvider.IsAdapterEnabled()) return;

        Sphero[] sphereos = null;
        try{
            sphereos = SpheroProvider.GetConnectedSpheros();
        }catch(Exception ex) {
            Log("Failed trying to SpheroProvider.GetConnectedSpheros() " + ex.Message);
        }
        if(sphereos != null && sphereos.Length > 0) {
            Log(" Enable streaming sphero");
            connectedSphero = sphereos[0];
            if(connectedSphero != null) {
                //Enable Controller Data streaming
                //Note:  Depending on what data you are requesting, you will receive Controller Input Device Frame or Controller Sensor Device Frame
                connectedSphero.EnableControllerStreaming((UInt16)20, (UInt16)1, unchecked((SpheroDataStreamingMask)0xF00000000007E000UL));
                connectedSphero.SetBackLED((float)1.0);
                connectedSphero.SetRGBLED((float)0.5, (float)0.5, (float)0.5);
                //Provide a method to recieve async data from our Sphero.
                SpheroDeviceMessenger.SharedInstance.AsyncDataReceived -= ReceiveAsyncMessage;
                SpheroDeviceMessenger.SharedInstance.AsyncDataReceived += ReceiveAsyncMessage;
                CheckForSpheroConnection = false;
            } else Log(" Enable streaming sphero Failed");
        }
    }

    void Log(String msg) {
    }

    void OnApplicationPause(bool pause) {
        // While an ad is showing or about to show, pause and resume events leave the connection
        // and streaming untouched.
        if (SolmeLioAds.IsShowingOrAboutToShowAds) return;
        if(pause == true) {
            if(ObservingDataStreaming) {
                SpheroDeviceMessenger.SharedInstance.NotificationReceived -= ReceiveNotificationMessage;
                Debug.Log(" NOT ObservingDataStreaming");
            }
            if(connectedSphero != null) {
                connectedSphero.DisableControllerStreaming();
                connectedSphero.SetRGBLED(0, 0, 0);
                SpheroDeviceMessenger.SharedInstance.AsyncDataReceived -= ReceiveAsyncMessage;
            }
            Instance.Disconnect();
        } else {
            if(BuildSettings.Current.SpheroEnabled) {
                SpheroProvider.FindRobots();
            }
            // Resetting these makes Update resubscribe to notifications and poll TryConnect again
            // from zero tries, with position recentred.
            ObservingDataStreaming = false;
            CheckForSpheroConnection = true;
            position = Vector3.zero;
            failedTries = 0;
        }
    }

    void OnApplicationQuit() {
        // Quitting reuses the pause teardown: stop streaming, turn the LED off and disconnect.
        OnApplicationPause(true);
    }

    private void ReceiveAsyncMessage(object sender, SpheroDeviceMessenger.MessengerEventArgs eventArgs) {
        //We don't know what thread this is called in, and it might not be the right thread to update the UI,
        //So instead we just set a message, which we then read in our Update() function.
        this.message = (SpheroDeviceSensorsAsyncData)eventArgs.Message;
    }

    private void ReceiveNotificationMessage(object sender, SpheroDeviceMessenger.MessengerEventArgs eventArgs) {
        SpheroDeviceNotification message = (SpheroDeviceNotification)eventArgs.Message;
        if(message.NotificationType == SpheroDeviceNotification.SpheroNotificationType.Connected) {
            Log(" Connection Success");
            CheckForSpheroConnection = true;
            failedTries = 0;
            TryConnect();
        } else if(message.NotificationType == SpheroDeviceNotification.SpheroNotificationType.Disconnected) {
            Log(" Sphero DISCONNECTED");
            failedTries = 0;
            // Marks the reported robot as disconnected, and drops connectedSphero only if it is
            // that robot, so GetIsConnected then returns false.
            Sphero sphero = SpheroProvider.GetSphero(((SpheroDeviceMessage)message).RobotID);
            if(sphero != null) {
                sphero.ConnectionState = Sphero.Connection_State.DISCONNECTED;
            }
            if(connectedSphero == sphero) {
                connectedSphero = null;
            }
        }

    }
}
