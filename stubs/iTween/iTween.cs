// Stand-in for the iTween plug-in: MoveTo moves an object to "position" over "time" seconds
// (unscaled time with "ignoretimescale"), then sends "oncomplete" to the object.
using System.Collections;
using UnityEngine;

public class iTween : MonoBehaviour
{
    Vector3 _from;
    Vector3 _to;
    float _time;
    float _elapsed;
    bool _ignoreTimeScale;
    string _onComplete;
    object _onCompleteParams;
    GameObject _onCompleteTarget;

    public static Hashtable Hash(params object[] args)
    {
        Hashtable table = new Hashtable();
        for (int i = 0; i + 1 < args.Length; i += 2) table[args[i]] = args[i + 1];
        return table;
    }

    public static void MoveTo(GameObject target, Hashtable args)
    {
        iTween tween = target.AddComponent<iTween>();
        tween._from = target.transform.position;
        tween._to = args.ContainsKey("position") ? (Vector3)args["position"] : tween._from;
        tween._time = args.ContainsKey("time") ? System.Convert.ToSingle(args["time"]) : 1f;
        tween._ignoreTimeScale = args.ContainsKey("ignoretimescale") && (bool)args["ignoretimescale"];
        tween._onComplete = args["oncomplete"] as string;
        tween._onCompleteParams = args["oncompleteparams"];
        tween._onCompleteTarget = args["oncompletetarget"] as GameObject ?? target;
    }

    void Update()
    {
        _elapsed += _ignoreTimeScale ? Time.unscaledDeltaTime : Time.deltaTime;
        float t = _time <= 0f ? 1f : Mathf.Clamp01(_elapsed / _time);
        // The path here is a plain linear blend; iTween eases by default (easeOutExpo) and reads
        // easetype, which this stub ignores.
        transform.position = Vector3.Lerp(_from, _to, t);
        if (t < 1f) return;
        Destroy(this);
        if (!string.IsNullOrEmpty(_onComplete))
            _onCompleteTarget.SendMessage(_onComplete, _onCompleteParams, SendMessageOptions.DontRequireReceiver);
    }
}
