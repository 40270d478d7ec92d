// Replacement for the outside iTween script (global namespace): each call adds an iTween component to the
// tweened GameObject that, after "delay", moves or scales it over "time" (Update, Time.deltaTime) and then
// removes itself. The Hashtable is read when the call is made. Callbacks "onstart" (when the delay is over),
// "onupdate" (each frame) and "oncomplete" (at the end) are sent by method name to "<name>target" (default:
// the tweened object) with "<name>params". Destroying the component cancels the tween; a tween of the same call
// starting on the same object cancels the running one. Punch and shake end on the scale they started from.
using System;
using System.Collections;
using UnityEngine;

public class iTween : MonoBehaviour
{
	public enum EaseType { linear, spring, easeOutCirc, easeOutElastic }

	private enum Kind { MoveTo, MoveFrom, ScaleTo, ScaleFrom, PunchScale, ShakeScale }

	private Kind kind;
	private bool isLocal;
	private float time = 1f;
	private float delay;
	private bool hasEase;
	private EaseType ease;
	private Vector3 from;
	private Vector3 to;
	private Vector3 amount;
	private Vector3[] path;
	private bool moveToPath = true;
	private Vector3[] points;

	private string onStart, onUpdate, onComplete;
	private GameObject onStartTarget, onUpdateTarget, onCompleteTarget;
	private object onStartParams, onUpdateParams, onCompleteParams;

	private float clock;
	private bool started;
	private bool finished;

	public static void MoveTo(GameObject target, Hashtable args)
	{
		Launch(target, args, Kind.MoveTo);
	}

	public static void MoveFrom(GameObject target, Hashtable args)
	{
		Launch(target, args, Kind.MoveFrom);
	}

	public static void ScaleTo(GameObject target, Hashtable args)
	{
		Launch(target, args, Kind.ScaleTo);
	}

	public static void ScaleFrom(GameObject target, Hashtable args)
	{
		Launch(target, args, Kind.ScaleFrom);
	}

	public static void PunchScale(GameObject target, Hashtable args)
	{
		Launch(target, args, Kind.PunchScale);
	}

	public static void ShakeScale(GameObject target, Hashtable args)
	{
		Launch(target, args, Kind.ShakeScale);
	}

	private static void Launch(GameObject target, Hashtable args, Kind kind)
	{
		iTween tw = target.AddComponent<iTween>();
		tw.Read(args, kind);
	}

	private void Read(Hashtable args, Kind k)
	{
		kind = k;
		if (args.Contains("islocal"))
			isLocal = Convert.ToBoolean(args["islocal"]);
		if (args.Contains("time"))
			time = Convert.ToSingle(args["time"]);
		if (args.Contains("delay"))
			delay = Convert.ToSingle(args["delay"]);
		if (args.Contains("easetype"))
		{
			object e = args["easetype"];
			ease = e is EaseType ? (EaseType)e : (EaseType)Enum.Parse(typeof(EaseType), e.ToString());
			hasEase = true;
		}
		if (args.Contains("position"))
			to = (Vector3)args["position"];
		if (args.Contains("scale"))
			to = (Vector3)args["scale"];
		if (args.Contains("amount"))
			amount = (Vector3)args["amount"];
		if (args.Contains("path"))
			path = (Vector3[])((Vector3[])args["path"]).Clone();
		if (args.Contains("movetopath"))
			moveToPath = Convert.ToBoolean(args["movetopath"]);

		ReadCallback(args, "onstart", out onStart, out onStartTarget, out onStartParams);
		ReadCallback(args, "onupdate", out onUpdate, out onUpdateTarget, out onUpdateParams);
		ReadCallback(args, "oncomplete", out onComplete, out onCompleteTarget, out onCompleteParams);

		// The "from" calls put the object at the given value now and tween it back to where it was.
		if (kind == Kind.MoveFrom)
		{
			from = to;
			to = Position;
			Position = from;
		}
		else if (kind == Kind.ScaleFrom)
		{
			from = to;
			to = transform.localScale;
			transform.localScale = from;
		}
	}

	private void ReadCallback(Hashtable args, string name, out string method, out GameObject target, out object param)
	{
		method = args.Contains(name) ? args[name] as string : null;
		target = args.Contains(name + "target") ? args[name + "target"] as GameObject : gameObject;
		param = args.Contains(name + "params") ? args[name + "params"] : null;
	}

	private Vector3 Position
	{
		get { return isLocal ? transform.localPosition : transform.position; }
		set
		{
			if (isLocal)
				transform.localPosition = value;
			else
				transform.position = value;
		}
	}

	void Update()
	{
		if (finished)
			return;
		clock += Time.deltaTime;
		if (!started)
		{
			if (clock < delay)
				return;
			Begin();
			if (finished)
				return;
		}

		float t = time > 0f ? Mathf.Clamp01((clock - delay) / time) : 1f;
		Apply(t);
		Callback(onUpdate, onUpdateTarget, onUpdateParams);
		if (t >= 1f && !finished)
		{
			finished = true;
			Callback(onComplete, onCompleteTarget, onCompleteParams);
			Destroy(this);
		}
	}

	private void Begin()
	{
		started = true;
		foreach (iTween other in GetComponents<iTween>())
		{
			if (other == this || !other.started || other.finished || other.kind != kind)
				continue;
			// A punch or shake that cuts in returns to the rest scale of the one it replaces.
			if (kind == Kind.PunchScale || kind == Kind.ShakeScale)
				transform.localScale = other.from;
			other.finished = true;
			Destroy(other);
		}

		switch (kind)
		{
			case Kind.MoveTo:
				from = Position;
				if (path != null)
				{
					if (moveToPath)
					{
						points = new Vector3[path.Length + 1];
						points[0] = from;
						Array.Copy(path, 0, points, 1, path.Length);
					}
					else
						points = path;
				}
				break;
			case Kind.ScaleTo:
			case Kind.PunchScale:
			case Kind.ShakeScale:
				from = transform.localScale;
				break;
		}
		Callback(onStart, onStartTarget, onStartParams);
	}

	private void Apply(float t)
	{
		switch (kind)
		{
			case Kind.MoveTo:
			case Kind.MoveFrom:
				float e = Ease(t);
				Position = points != null && points.Length > 0 ? PathPoint(e) : from + (to - from) * e;
				break;
			case Kind.ScaleTo:
			case Kind.ScaleFrom:
				transform.localScale = from + (to - from) * Ease(t);
				break;
			case Kind.PunchScale:
				// A swing out by amount that dies away in a few bounces, back to the start at the end.
				transform.localScale = t >= 1f ? from : from + amount * (MathF.Sin(t * MathF.PI * 4f) * (1f - t));
				break;
			case Kind.ShakeScale:
				// Random offsets up to amount on each axis, fading out, back to the start at the end.
				if (t >= 1f)
					transform.localScale = from;
				else
				{
					float f = 1f - t;
					transform.localScale = from + new Vector3(
						UnityEngine.Random.Range(-amount.x, amount.x) * f,
						UnityEngine.Random.Range(-amount.y, amount.y) * f,
						UnityEngine.Random.Range(-amount.z, amount.z) * f);
				}
				break;
		}
	}

	// The point at fraction u of the polyline through points, measured along its length (extended past the
	// ends for eases that overshoot).
	private Vector3 PathPoint(float u)
	{
		if (points.Length == 1)
			return points[0];
		float total = 0f;
		for (int i = 1; i < points.Length; i++)
			total += (points[i] - points[i - 1]).magnitude;
		if (total <= 0f)
			return points[points.Length - 1];

		float d = u * total;
		for (int i = 1; i < points.Length; i++)
		{
			float len = (points[i] - points[i - 1]).magnitude;
			if (d <= len || i == points.Length - 1)
				return points[i - 1] + (points[i] - points[i - 1]) * (len > 0f ? d / len : 1f);
			d -= len;
		}
		return points[points.Length - 1];
	}

	private float Ease(float t)
	{
		if (!hasEase)
			return t >= 1f ? 1f : 1f - MathF.Pow(2f, -10f * t);   // default: fast start, slow end
		switch (ease)
		{
			case EaseType.spring:
				// Overshoots the end a little and settles on it.
				return 1f - MathF.Cos(t * MathF.PI * 2.5f) * (1f - t) * MathF.Exp(-3f * t);
			case EaseType.easeOutCirc:
				return MathF.Sqrt(1f - (t - 1f) * (t - 1f));
			case EaseType.easeOutElastic:
				if (t <= 0f || t >= 1f)
					return t <= 0f ? 0f : 1f;
				return MathF.Pow(2f, -10f * t) * MathF.Sin((t * 10f - 0.75f) * (2f * MathF.PI / 3f)) + 1f;
			default:
				return t;
		}
	}

	private void Callback(string method, GameObject target, object param)
	{
		if (string.IsNullOrEmpty(method) || target == null)
			return;
		target.SendMessage(method, param, SendMessageOptions.DontRequireReceiver);
	}
}
