/*
 * Sinks its object at DEATH_SPEED units per second; once its height drops below DEATH_THRESHOLD,
 * End removes the component and deactivates the object.
 */
using UnityEngine;

public class SquadronDeathComponent : MonoBehaviour
{
	const float DEATH_SPEED = 0.2f;
	const float DEATH_THRESHOLD = -2.0f;

	void Update () 
	{
		Vector3 Pos = transform.position + Vector3.down * DEATH_SPEED * Time.deltaTime;
		transform.position = Pos;

		if( transform.position.y < DEATH_THRESHOLD )
		{
			End();
		}
	}

	public void End()
	{
		Vector3 Pos = transform.position + Vector3.down * DEATH_THRESHOLD;
		transform.position = Pos;
		MonoBehaviour.Destroy(this);
		gameObject.SetActive( false );
	}
}
