using UnityEngine;

public class MissionCompleted : MonoBehaviour
{

    public bool missionCompleted;

    // The bike entering the finish trigger completes the mission once and moves the stored level
    // on by one; GamePlay's Restart steps it back to ride the same level again.
    void OnTriggerEnter(Collider other)
    {

        if (!missionCompleted)
        {

            missionCompleted = true;
            PlayerPrefs.SetInt("Level", PlayerPrefs.GetInt("Level") + 1);

        }

    }

}
