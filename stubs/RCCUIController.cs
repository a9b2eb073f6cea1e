// Plain stand-in for the outside on-screen pedal: it only holds the pedal's input, 0 to 1.
using UnityEngine;

public class RCCUIController : MonoBehaviour
{

    public float input;

}
