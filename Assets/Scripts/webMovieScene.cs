/*
 * Scene component with no behavior beyond what SceneBase provides.
 */
using UnityEngine;

public class webMovieScene : SceneBase
{
    void Start()
    {
    }

    void Update()
    {
    }
}
