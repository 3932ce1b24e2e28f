/*
 * Moves the player tagged "Player" to checkpoint transforms, once at Start for
 * currentCheckpointIndex and then whenever a number key is held: keys 1 to 9 map to indices 0 to
 * 8, and key 0 maps to index 9.
 */
using UnityEngine;

public class CheckPointManager : MonoBehaviour 
{
	public int currentCheckpointIndex;
	public Transform[] checkpoints;

	public Transform player;
	
	// Use this for initialization
	void Start () 
	{
		
		player = GameObject.FindGameObjectWithTag("Player").transform;
		JumpToCheckpoint(currentCheckpointIndex);
	}

	void JumpToCheckpoint(int _index)
	{
		// An index past the array or an empty slot does nothing, leaving the player and
		// currentCheckpointIndex as they were.
		if (_index < checkpoints.Length && checkpoints[_index] != null)
		{
			player.position = checkpoints[_index].position;
			currentCheckpointIndex = _index;
		}
	}

	void Update()
	{
		// GetKey is true on every frame a key is held, so the player is placed again each frame;
		// if several keys are held, the first in this chain wins.
		if (Input.GetKey(KeyCode.Alpha1))
		{
			JumpToCheckpoint(0);
		}
		else if (Input.GetKey(KeyCode.Alpha2))
		{
			JumpToCheckpoint(1);
		}
		else if (Input.GetKey(KeyCode.Alpha3))
		{
			JumpToCheckpoint(2);
		}
		else if (Input.GetKey(KeyCode.Alpha4))
		{
			JumpToCheckpoint(3);
		}
		else if (Input.GetKey(KeyCode.Alpha5))
		{
			JumpToCheckpoint(4);
		}
		else if (Input.GetKey(KeyCode.Alpha6))
		{
			JumpToCheckpoint(5);
		}
		else if (Input.GetKey(KeyCode.Alpha7))
		{
			JumpToCheckpoint(6);
		}
		else if (Input.GetKey(KeyCode.Alpha8))
		{
			JumpToCheckpoint(7);
		}
		else if (Input.GetKey(KeyCode.Alpha9))
		{
			JumpToCheckpoint(8);
		}
		else if (Input.GetKey(KeyCode.Alpha0))
		{
			JumpToCheckpoint(9);
		}
	}
}
