/*
 * Runs the screen that finds paired robots and connects one. Search lists the paired robot names
 * and connects straight away when exactly one is paired and auto-connect is on; otherwise it
 * builds up to five tap buttons cloned from ButtonSphero. ConnectSphero subscribes to
 * notifications before asking the provider to connect, and the handler only stores the message for
 * Update to handle. A Connected notification sets the static HasConnectedRobot and raises the
 * static SpheroConnected event that SpheroAccelerometer listens to. A failure for the robot being
 * connected resets state and searches again without auto-connect.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;


public class SpheroConnectScreen : MonoBehaviour {
    public SimpleButton ButtonGoBack;
    public SimpleButton ButtonSphero;
    public SimpleText Title;
    public SimpleText SubTitle;
    public SimpleText Instructions;
    public List<SimpleButton> SpheroButtons;
    public Transform SpheroImage;
    private SpheroProvider spheroProvider;
                
    //State flags
    private string ConnectingRobotName = null;
    public static String[] RobotNames = null;
    public static bool HasPairedRobots{ get { return RobotNames != null && RobotNames.Length > 0; } }
    public static bool HasConnectedRobot;
    private bool isListeningToNotifications;

    private bool IsTryingToConnect;
  
    //The notification we use to check state
    private SpheroDeviceNotification message = null;

    public event System.Action EventGoBack;
    public static event System.Action SpheroConnected;

    // Runs on the first activation, so the provider is there before the options call Search.
    void Awake() {
        spheroProvider = SpheroProvider.GetSharedProvider();
        ButtonGoBack.ButtonUpEvent += delegate(SimpleButton a) { OnGoBack(); };
        Instructions.SetStringID("Sphero Instructions");
   
    }

    void OnEnable() {
        // ButtonSphero is only a template for the per-robot buttons, so it stays hidden.
        ButtonSphero.gameObject.SetActive(false);
    }

    void ClearSpheroButtons() {

        if(SpheroButtons != null) {
            foreach(var b in SpheroButtons) {
                DestroyImmediate(b.gameObject);
            }
        }
        // Always leaves a fresh empty list, even when none existed, so CreateSpheroButtons can add
        // to it.
        SpheroButtons = new List<SimpleButton>();
    }

    public void Search(bool AutoConnect = true) {
        ShowInstructions(false);
        ClearSpheroButtons();
        SetupAndroid(AutoConnect);

    }
  
    void SetupAndroid(bool AutoConnect) {
        //get paired devices
   
        if(!spheroProvider.IsAdapterEnabled()) {
            SetFeedback("Bluetooth Not Enabled");
            return;
        }
  
        spheroProvider.FindRobots();
        SpheroConnectScreen.RobotNames = spheroProvider.GetRobotNames();
        // A null name list becomes empty, so the Length checks below and HasPairedRobots never see
        // null.
        if(SpheroConnectScreen.RobotNames == null)
            SpheroConnectScreen.RobotNames = new string[] { };

        // With one paired robot, Search(true) connects to it directly, while Search(false) shows
        // its single button instead.
        if(SpheroConnectScreen.RobotNames.Length == 1 && AutoConnect) {
            ConnectSphero(0);
            return;
        }
        if(SpheroConnectScreen.RobotNames.Length == 0) {
            SetFeedback("Need to pair a Sphero");
            return;
        }

        SetFeedback("TAP A SPHERO TO CONNECT");
     
        CreateSpheroButtons(RobotNames);
    }

    void SetupIOS() {
        if(!spheroProvider.IsAdapterEnabled()) {
            SetFeedback("Bluetooth Not Enabled");
            return;
        }
        //For IOS, we can't show a list of Spheros, so we just try to connect to anything that is around
        ConnectSphero(0);
        // Checks after 1.5 seconds whether the attempt produced any connected robot.
        Invoke("CheckForSpheroConnection", 1.5f);
    }

    void CheckForSpheroConnection() {
        if(spheroProvider.GetConnectedSpheros().Length == 0) {
            Debug.Log("No spheroes connected");
            SetFeedback("Need to pair a Sphero");
            return; //Didn't find an already connected sphero
        }
        ShowInstructions(true);
        ClearSpheroButtons();
    }

    void OnDestroy() {
        ListenToNotifications(false);
    }

    void ListenToNotifications(bool pWantToListen) {
        // Only a redundant request to stop returns early; a request to listen always subscribes
        // and sets the flag.
        if(pWantToListen == isListeningToNotifications && pWantToListen == false) {
            Debug.Log("Did not need to change ListenToNotifications(" + isListeningToNotifications + ") already was ");
            return;
        }
        //Watch for connection events


        if(pWantToListen) {
            SpheroDeviceMessenger.SharedInstance.NotificationReceived += ReceiveNotificationMessage;
            isListeningToNotifications = true;
        }else {
            SpheroDeviceMessenger.SharedInstance.NotificationReceived -=ReceiveNotificationMessage;
            isListeningToNotifications = false;
        }
    }

    void ShowInstructions(bool show) {
        Instructions.gameObject.SetActive(show);
        if(SpheroImage != null)
            SpheroImage.gameObject.SetActive(show);
    }

    void HandleEvents() {
        if(message == null)
            return;
        Debug.Log("Handle message " + message.NotificationType);
        switch(message.NotificationType) {
            // Stops listening once connected; HasConnectedRobot is the flag
            // SpheroAccelerometer.Update waits for before it observes notifications.
            case SpheroDeviceNotification.SpheroNotificationType.Connected:
                SetFeedback("Connection Success");
                ListenToNotifications(false);
                ShowInstructions(true);
                SolmeLioMetrics.SpheroConnected();
                ClearSpheroButtons();
                HasConnectedRobot = true;
                if(SpheroConnected != null)
                    SpheroConnected();
                break;
            case SpheroDeviceNotification.SpheroNotificationType.ConnectionFailed:
                Sphero sphero = spheroProvider.GetSphero(((SpheroDeviceMessage)message).RobotID);
                if(sphero != null) {
                    sphero.ConnectionState = Sphero.Connection_State.DISCONNECTED;
                    // Failures for another robot are ignored, unless no name was recorded for this
                    // attempt.
                    if(ConnectingRobotName == null || ConnectingRobotName == sphero.DeviceInfo.Name) {
                        SetFeedback("Connection Failed");
                        ListenToNotifications(false);
                        ConnectingRobotName = null;
                        HasConnectedRobot = false;
                        if(IsTryingToConnect) {
                            IsTryingToConnect = false;
                            // Searching with AutoConnect false lists the robots instead of
                            // retrying the same single robot automatically.
                            Search(false);
                        }

                    }
                }

                break;
        }
        // Cleared for every notification type, so types other than these two are dropped.
        message = null;
    }

    private void ReceiveNotificationMessage(object sender, SpheroDeviceMessenger.MessengerEventArgs eventArgs) {
        //We don't know what thread this is called in, and it might not be the right thread to update the UI,
        //So instead we just set a message, which we then read in our Update() function.
        message = (SpheroDeviceNotification)eventArgs.Message;
    }

    void Log(string msg) {
    }

    void CreateSpheroButtons(String[] pRobotNames) {
        // At most five buttons, each placed 50 units below the last, starting at the template's
        // position.
        int j = Math.Min(5, pRobotNames.Length);

        Debug.Log("Spheros: " + string.Join(",", pRobotNames));
        for(int i = 0; i < j; ++i) {
            // A per-iteration copy, so each button's delegate connects its own row rather than the
            // loop's final value.
            int spheroId = i;
            SimpleButton newButton = Instantiate(ButtonSphero) as SimpleButton;
            newButton.transform.parent = this.transform;
            newButton.transform.position = ButtonSphero.transform.position;
            newButton.transform.Translate(0, i * -50, 0);
            newButton.ButtonPressedEvent += delegate(SimpleButton x){ ConnectSphero(spheroId); };
            String namestring = pRobotNames[i] ?? "Unkown";
            newButton.gameObject.SetActive(true);
            SimpleText newButtonText = newButton.gameObject.GetComponentInChildren<SimpleText>();
            if(newButtonText != null) {
                newButtonText.SetText( namestring.ToUpper());
            }
            SpheroButtons.Add(newButton);

        }

    }

    /// <summary>
    /// Shows the text as given, while SetFeedback first looks it up through Language.Get; both
    /// upper-case it.
    /// </summary>
    void SetFeedbackText(String text) {
        Debug.Log(text);
        SubTitle.SetText(text.ToUpper());
    }
    void SetFeedback(String text) {
        Debug.Log(Language.Get(text));
        SubTitle.SetText(Language.Get(text).ToUpper());
    }

    void ConnectSphero(int row) {

        ClearSpheroButtons();

        try {
            // Refuses while another robot is mid-connection or the chosen one is already online.
            // The same row indexes PairedSpheros and RobotNames, and a row outside PairedSpheros
            // throws and lands in the catch below.
            if(spheroProvider.GetConnectingSphero() != null || spheroProvider.PairedSpheros[row].ConnectionState == Sphero.Connection_State.ONLINE_AND_AVAILABLE) {
                SetFeedback("Already connected");
                return;//we are already connected
            }
            ConnectingRobotName = RobotNames[row];
            SetFeedbackText(Language.Get("CONNECTING to ") + ConnectingRobotName);
            // Listening starts before Connect so that the Connected or ConnectionFailed
            // notification for this attempt is caught.
            ListenToNotifications(true);
            IsTryingToConnect = true;
            spheroProvider.Connect(row);
        }catch(System.Exception ) {
            SetFeedback("Failed to connect");
        }

        
    }

    // Update frame
    public void Update() {
        // Escape, which is also the Android back key, works like the back button.
        if(Input.GetKeyUp(KeyCode.Escape)) {
            OnGoBack();
        }

        // Handling the stored message here keeps its UI changes on the main thread.
        HandleEvents();
    }

    private void OnGoBack() {
        ClearSpheroButtons();
        if(EventGoBack != null)
            EventGoBack();
    }
}
