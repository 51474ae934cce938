/*
 * Snaps this object through the positions array in order, holding moveTime seconds at each and
 * wrapping to the first; it disables itself when the array is empty.
 */
using UnityEngine;

public class DemoTargetMover : MonoBehaviour
{
	public Transform[] positions;

	public float moveTime = 5f;

	private float time;
	private int positionIndex;

	private void Start()
	{
		if(positions.Length == 0)
		{
			enabled = false;
			return;
		}

		MoveToPosition(0);
	}

	private void Update()
	{
		this.time += Time.deltaTime;

		if(this.time >= moveTime)
		{
			MoveToPosition(positionIndex+1);
			this.time = 0f;
		}
	}

	private void MoveToPosition(int posIndex)
	{
		if(posIndex >= positions.Length)
		{
			posIndex = 0;
		}
		else if(posIndex < 0)
		{
			posIndex = positions.Length-1;
		}

		positionIndex = posIndex;

		// Null slots still take their turn in the cycle but leave the object where it is.
		if(positions[posIndex] != null)
		{
			transform.position = positions[posIndex].position;
		}
	}
}
