/*
 * A Unity component whose Start and Update hooks are both empty, so it does nothing.
 */
using UnityEngine;

public class AchievementsButton : MonoBehaviour
{
    void Start()
    {
    }

    void Update()
    {
    }
}
