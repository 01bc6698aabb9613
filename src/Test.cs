/*
 * At start, finds the LineParticle object and moves both of its endpoints onto the x-axis, at x 1
 * and x 2.
 */
using UnityEngine;

public class Test : MonoBehaviour {


	void Start () {

		LineParticle line = GameObject.Find ("LineParticle").GetComponent<LineParticle>();
		line.SetPosition (0, new Vector3 (1, 0, 0));

		Vector3 tmp = line.GetPosition (1);
		tmp.x = 2.0f;
		tmp.y = 0;
		tmp.z = 0;
		line.SetPosition (1, tmp);
	}
}
