using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;



public class TestWnd : MonoBehaviour
{
    // Start is called before the first frame update
    void Start()
    {
        
    }

    // Update is called once per frame
    void Update()
    {
        
    }

    /// <summary>
    /// Wipes stored user data and rereads it here. The reloaded scene skips reading it again
    /// because g_bRunning stays true.
    /// </summary>
    public void cleanUserDB()
    {
        UserDBHandler.cleanUserData();
        UserData.readData();
        SceneManager.LoadScene("StartScene");
    }

    public void close()
    {
        Destroy(this.gameObject);
    }
}
