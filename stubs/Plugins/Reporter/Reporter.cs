// Stand-in for the in-game logs viewer (Reporter and its ReporterMessageReceiver): components that show nothing.
using UnityEngine;

public class Reporter : MonoBehaviour { }

public class ReporterMessageReceiver : MonoBehaviour { }
