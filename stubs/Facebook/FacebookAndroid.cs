// Stand-in for Prime31's Facebook plug-in for Android (a sign-in service, not rebuilt). Nobody is
// logged in: a login request fails (FacebookManager.loginFailedEvent with a P31Error) unless a test's
// own call, FacebookAndroid.TestLogIn(grants...), has made a user available; then the login opens a
// session and raises sessionOpenedEvent. Events are raised at once, inside the call. Graph requests
// are recorded in Facebook.instance.requests (path, verb, parameters) and answered with an empty
// result (an empty Hashtable) when logged in, else with an error. No canned user data.
//
// A test's own calls:
//   FacebookAndroid.TestLogIn(grants...)  a user is signed in on the device and grants these
//                                         permissions when asked (none listed: any asked for)
//   FacebookAndroid.TestLogOut()          no user any more; an open session is closed
//   FacebookAndroid.TestReset()           forgets everything, including recorded requests
using System;
using System.Collections;
using System.Collections.Generic;
using Prime31;
using UnityEngine;

public static class FacebookAndroid
{
    static bool _userAvailable;
    static string[] _grants = new string[0];
    static bool _sessionOpen;
    static int _sessions;
    static readonly List<string> _permissions = new List<string>();

    public static bool initialized { get; private set; }

    /// <summary>
    /// The audience asked for with the last publish permissions request.
    /// </summary>
    public static Enum lastDefaultAudience { get; private set; }

    /// <summary>
    /// Dialogs shown: the dialog's name and its parameters.
    /// </summary>
    public static readonly List<KeyValuePair<string, Dictionary<string, string>>> dialogsShown =
        new List<KeyValuePair<string, Dictionary<string, string>>>();

    public static void init() { initialized = true; }

    public static bool isSessionValid() { return _sessionOpen; }

    public static string getAccessToken() { return _sessionOpen ? "standin-token-" + _sessions : null; }

    public static List<object> getSessionPermissions()
    {
        return _sessionOpen ? new List<object>(_permissions) : new List<object>();
    }

    public static void loginWithReadPermissions(string[] permissions)
    {
        if (!_userAvailable)
        {
            FacebookManager.RaiseLoginFailed(new P31Error("No Facebook user is signed in on this device"));
            return;
        }
        _sessionOpen = true;
        _sessions++;
        _permissions.Clear();
        Grant(permissions);
        FacebookManager.RaiseSessionOpened();
    }

    public static void reauthorizeWithReadPermissions(string[] permissions)
    {
        Reauthorize(permissions);
    }

    public static void reauthorizeWithPublishPermissions(string[] permissions, Enum defaultAudience)
    {
        lastDefaultAudience = defaultAudience;
        Reauthorize(permissions);
    }

    public static void logout()
    {
        _sessionOpen = false;
        _permissions.Clear();
    }

    public static void showDialog(string dialogType, Dictionary<string, string> parameters)
    {
        if (!_sessionOpen)
        {
            FacebookManager.RaiseDialogFailed(new P31Error("No open session"));
            return;
        }
        dialogsShown.Add(new KeyValuePair<string, Dictionary<string, string>>(dialogType,
            parameters == null ? null : new Dictionary<string, string>(parameters)));
        Debug.Log("Facebook dialog: " + dialogType);
    }

    static void Reauthorize(string[] permissions)
    {
        if (!_sessionOpen)
        {
            FacebookManager.RaiseReauthorizationFailed(new P31Error("No open session"));
            return;
        }
        Grant(permissions);
        FacebookManager.RaiseReauthorizationSucceeded();
    }

    static void Grant(string[] permissions)
    {
        if (permissions == null) return;
        foreach (string permission in permissions)
        {
            bool grants = _grants.Length == 0 || Array.IndexOf(_grants, permission) >= 0;
            if (grants && !_permissions.Contains(permission)) _permissions.Add(permission);
        }
    }

    // ---- a test's own calls

    public static void TestLogIn(params string[] grants)
    {
        _userAvailable = true;
        _grants = grants ?? new string[0];
    }

    public static void TestLogOut()
    {
        _userAvailable = false;
        logout();
    }

    public static void TestReset()
    {
        TestLogOut();
        _grants = new string[0];
        initialized = false;
        lastDefaultAudience = null;
        dialogsShown.Clear();
        Facebook.instance.requests.Clear();
    }
}

/// <summary>
/// The plug-in's events; FacebookAndroid raises them.
/// </summary>
public static class FacebookManager
{
    public static event Action sessionOpenedEvent;
    public static event Action<P31Error> loginFailedEvent;
    public static event Action reauthorizationSucceededEvent;
    public static event Action<P31Error> reauthorizationFailedEvent;
    public static event Action<P31Error> dialogFailedEvent;

    internal static void RaiseSessionOpened() { if (sessionOpenedEvent != null) sessionOpenedEvent(); }
    internal static void RaiseLoginFailed(P31Error e) { if (loginFailedEvent != null) loginFailedEvent(e); }
    internal static void RaiseReauthorizationSucceeded() { if (reauthorizationSucceededEvent != null) reauthorizationSucceededEvent(); }
    internal static void RaiseReauthorizationFailed(P31Error e) { if (reauthorizationFailedEvent != null) reauthorizationFailedEvent(e); }
    internal static void RaiseDialogFailed(P31Error e) { if (dialogFailedEvent != null) dialogFailedEvent(e); }
}

/// <summary>
/// The Graph API client. Requests are kept for a test to read.
/// </summary>
public class Facebook
{
    public sealed class GraphRequest
    {
        public string path;
        public HTTPVerb verb;
        public Dictionary<string, object> parameters;
        public bool answered;
    }

    static readonly Facebook _instance = new Facebook();

    public static Facebook instance { get { return _instance; } }

    public readonly List<GraphRequest> requests = new List<GraphRequest>();

    /// <summary>
    /// Calls completionHandler(error, result) at once: (null, empty Hashtable) with an open session,
    /// else (error message, null).
    /// </summary>
    public void graphRequest(string graphPath, HTTPVerb httpMethod, Dictionary<string, object> parameters, Action<string, object> completionHandler)
    {
        bool loggedIn = FacebookAndroid.isSessionValid();
        requests.Add(new GraphRequest
        {
            path = graphPath,
            verb = httpMethod,
            parameters = parameters == null ? null : new Dictionary<string, object>(parameters),
            answered = loggedIn
        });
        if (completionHandler == null) return;
        if (loggedIn) completionHandler(null, new Hashtable());
        else completionHandler("Not logged in to Facebook", null);
    }
}
