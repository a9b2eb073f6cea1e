using UnityEngine;

public class Timmer : MonoBehaviour
{

    public float TimeLeft = 60;

    public bool GameEnd;

    // deltaTime is zero while timeScale is 0, so the countdown halts while the game is paused.
    void Update()
    {

        if (GameEnd)
        {

            return;

        }

        TimeLeft -= Time.deltaTime;

        if (TimeLeft <= 0)
        {

            TimeLeft = 0;
            GameEnd = true;

        }

    }

}
