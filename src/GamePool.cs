/*
 * Registers this component in GameHome during Awake.
 */
using UnityEngine;

public class GamePool : MonoBehaviour
{
    private void Awake()
    {
        GameHome.SetGamePool(this);
    }
}
