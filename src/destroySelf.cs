using UnityEngine;

public class destroySelf : MonoBehaviour
{
    public float delayTime = 1f;

    // Start is called before the first frame update
    void Start()
    {
        // The timer starts in Start, so delayTime must be set before the first frame. The invoked
        // name must match the method's spelling.
        Invoke("destorySelf", delayTime);
    }

    // Update is called once per frame
    void Update()
    {
        
    }

    void destorySelf()
    {
        Destroy(this.gameObject);
    }
}
