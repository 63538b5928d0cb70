// Stand-in for iTween: ValueTo runs on the frame clock (after "delay", over "time", iTween's default easeOutExpo) and sends "onupdate"(value) and "oncomplete" to the target by name.
using System;
using System.Collections;
using UnityEngine;

public class iTween : MonoBehaviour
{
	float from, to, delay, time, elapsed;
	string onUpdate, onComplete;

	public static void ValueTo(GameObject target, Hashtable args)
	{
		var t = target.AddComponent<iTween>();
		float F(string k, float d) => args.ContainsKey(k) ? Convert.ToSingle(args[k]) : d;
		t.from = F("from", 0); t.to = F("to", 0); t.delay = F("delay", 0); t.time = F("time", 1);
		t.onUpdate = args["onupdate"] as string; t.onComplete = args["oncomplete"] as string;
	}

	void Update()
	{
		elapsed += Time.deltaTime;
		if (elapsed < delay) return;
		float p = time <= 0 ? 1 : Mathf.Clamp01((elapsed - delay) / time);
		if (onUpdate != null) gameObject.SendMessage(onUpdate, p >= 1 ? to : from + (to - from) * (1 - Mathf.Pow(2, -10 * p)), SendMessageOptions.DontRequireReceiver);
		if (p < 1) return;
		if (onComplete != null) gameObject.SendMessage(onComplete, SendMessageOptions.DontRequireReceiver);
		Destroy(this);
	}
}
