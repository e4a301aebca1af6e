// Stand-in for the settings server the game calls home to (a server that can't be had): a small
// HTTP server on this machine, started by the test or run that needs it. A POST carrying the
// device id "abid" is answered with the settings it was given, signed as the game expects:
// "<hex HMAC-SHA1 of the base64 text, keyed with the secret and the device id>:<base64 JSON>".
// A GET is answered with the document given for that path (for example the cross-promotions).
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Security.Cryptography;
using System.Text;
using System.Threading;

public class SettingsServer : IDisposable
{
    readonly HttpListener _listener = new HttpListener();

    /// <summary>
    /// The settings handed out, as JSON; "{server}" in it stands for this server's address.
    /// </summary>
    public string Settings;

    public string Secret;

    /// <summary>
    /// When set, a POST is answered with this text as it is, signed or not.
    /// </summary>
    public string RawAnswer;

    public readonly Dictionary<string, string> Documents = new Dictionary<string, string>();

    /// <summary>
    /// The device ids that called home, in order.
    /// </summary>
    public readonly List<string> Callers = new List<string>();

    public string Address { get; private set; }

    public string CallHomeUrl { get { return Address + "callhome"; } }

    public SettingsServer(string secret, string settings)
    {
        Secret = secret;
        Settings = settings;
        TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
        probe.Start();
        int port = ((IPEndPoint)probe.LocalEndpoint).Port;
        probe.Stop();
        Address = "http://127.0.0.1:" + port + "/";
        _listener.Prefixes.Add(Address);
        _listener.Start();
        new Thread(Serve) { IsBackground = true }.Start();
    }

    void Serve()
    {
        while (_listener.IsListening)
        {
            HttpListenerContext context;
            try { context = _listener.GetContext(); }
            catch (HttpListenerException) { return; }
            catch (ObjectDisposedException) { return; }
            string body;
            if (context.Request.HttpMethod == "POST") body = Answer(new StreamReader(context.Request.InputStream).ReadToEnd());
            else if (!Documents.TryGetValue(context.Request.Url.AbsolutePath, out body)) context.Response.StatusCode = 404;
            byte[] bytes = Encoding.UTF8.GetBytes(body ?? string.Empty);
            context.Response.OutputStream.Write(bytes, 0, bytes.Length);
            context.Response.Close();
        }
    }

    string Answer(string form)
    {
        string device = string.Empty;
        foreach (string field in form.Split('&'))
        {
            string[] pair = field.Split('=');
            if (pair.Length == 2 && pair[0] == "abid") device = Uri.UnescapeDataString(pair[1]);
        }
        lock (Callers) Callers.Add(device);
        if (RawAnswer != null) return RawAnswer;
        string json = Convert.ToBase64String(Encoding.UTF8.GetBytes(Settings.Replace("{server}", Address)));
        using (HMACSHA1 hmac = new HMACSHA1(Encoding.ASCII.GetBytes(Secret + device)))
        {
            return Convert.ToHexString(hmac.ComputeHash(Encoding.UTF8.GetBytes(json))).ToLowerInvariant() + ":" + json;
        }
    }

    public void Dispose()
    {
        _listener.Close();
    }
}
