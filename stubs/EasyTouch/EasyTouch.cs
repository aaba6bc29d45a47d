// Stand-in for the EasyTouch input package: the simple-tap event and its gesture. The host raises
// a tap on an object with EasyTouch.Tap.
using UnityEngine;

public class Gesture
{
    public GameObject pickedUIElement;
}

public class EasyTouch
{
    public delegate void SimpleTapHandler(Gesture gesture);
    public static event SimpleTapHandler On_SimpleTap;

    /// <summary>Host call: a tap on the given object.</summary>
    public static void Tap(GameObject picked) => On_SimpleTap?.Invoke(new Gesture { pickedUIElement = picked });

    /// <summary>Host call: forgets every listener, as a new scene does.</summary>
    public static void Reset() => On_SimpleTap = null;
}
