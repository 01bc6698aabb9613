using UnityEngine;



public class FHL_Move : MonoBehaviour
{
	/// <summary>
	/// Speed and direction are only set up here; no movement step uses them.
	/// </summary>
	public Vector2 speed = new Vector2(0.00002f,0.2f);
	public Vector2 direction = new Vector2(-1,0);
	private Vector2 movement;
	// Use this for initialization
	void Start ()
	{
		
	}
	
	// Update is called once per frame
	void Update ()
	{
		
	}
	void FixedUpdate()
	{
		
	}
}
