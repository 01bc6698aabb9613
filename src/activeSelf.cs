using UnityEngine;

public class activeSelf : MonoBehaviour
{
    // Start is called before the first frame update
    void Start()
    {
        
    }

    // Update is called once per frame
    void Update()
    {
        
    }
    public void activeForTime(float delayTime)
    {
        this.gameObject.SetActive(true);
        // Invoke finds the method by name. A repeat call before the timer fires leaves both timers
        // pending, so the earlier one hides the object early.
        Invoke("disActive", delayTime);
    }

    private void disActive()
    {
        this.gameObject.SetActive(false);
    }
}
