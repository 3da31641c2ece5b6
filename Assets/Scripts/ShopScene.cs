using UnityEngine;

/// <summary>
/// Scene with no behaviour beyond the SceneBase setup.
/// </summary>
public class ShopScene : SceneBase
{
    // Use this for initialization
    void Start()
    {
    }

    // Update is called once per frame
    void Update()
    {
    }
}
