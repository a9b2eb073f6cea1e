// Plain stand-in for the headset's head tracking, a device that can't be had here: it only holds
// whether tracking is on.
using UnityEngine;

public class CardboardHead : MonoBehaviour
{

    public bool isEnabled;

}
