using UnityEngine;

/// <summary>
/// Walks between its start position and endPoint, turning 180 degrees at each end, for as long as
/// it is not paused.
/// </summary>
public class EnemyPatrol : MonoBehaviour 
{
	public Animator animator;

	Transform  xForm;
	Vector3  startPoint;
	public Transform  endPoint;

	float moveRate;
	float turnRate;

	bool startTurn;
	bool turning;
	bool moving;

	float moveLerp;
	float rotLerp;
	
	bool startMove = true;

	Vector3 fromPoint;
	Vector3 toPoint;

	Quaternion fromRotation;

	public bool paused;

	public float phase;
	public float turnTime = 1.0f;
	public float moveTime = 3.0f;

	// Use this for initialization
	void Start() 
	{
	    xForm = transform;

		// get the animator if it is not set manually
		if (!animator)
		{
			animator = GetComponent<Animator>();
		}
		startPoint = xForm.position;
		// phase places it partway along the path at start; 0.5 begins at the midpoint.
		xForm.position = Vector3.Lerp(startPoint, endPoint.position, phase);
		// The first leg carries on from there.
		moveLerp = Mathf.Clamp01(phase);

		moveRate = 1.0f / moveTime;
		turnRate = 1.0f / turnTime;
		// Setting toPoint to the start makes the first leg head for endPoint.
		toPoint = startPoint;
	}

	void Turn()
	{
	
		 // Turns relative to the facing at the start of the turn, so the path direction must
		 // already match the model's forward.
		 xForm.rotation = fromRotation * Quaternion.AngleAxis(Mathf.Lerp(0, 180, rotLerp), Vector3.up);
		 rotLerp += turnRate * Time.deltaTime;
		 
		 // Snaps to exactly 180 degrees so small overshoot does not build up over many turns.
		 if (rotLerp > 1.0f)
		 {
		 	xForm.rotation = fromRotation * Quaternion.AngleAxis(180, Vector3.up);
		 	turning = false;
		 	startMove = true;
		 }
	}

	void Move()
	{
		 xForm.position = Vector3.Lerp(fromPoint, toPoint, moveLerp);
		 moveLerp += moveRate * Time.deltaTime;
		 
		 if (moveLerp > 1.0f)
		 { 
 		    // Snaps to the endpoint so the toPoint == startPoint check next leg compares exact
 		    // values.
 		    xForm.position = Vector3.Lerp(fromPoint, toPoint, 1.0f);
		 	moving = false;
		 	startTurn = true;
		 }
	}
	
	// Update is called once per frame
	void Update() 
	{ 
		// While paused, any move or turn in progress freezes and resumes where it stopped.
		if (paused)
		{
			return;
		}
		// if moving to a point
		if (startMove && !moving)
		{
			// start moving
			// determine which way to move
			startMove = false;
			moving = true;
			// A finished leg starts the next from 0; the first keeps the phase set in Start.
			if (moveLerp > 1.0f)
			{
				moveLerp = 0.0f;
			}

			// if moving to the start point go to the end point
			if (toPoint == startPoint)
			{
				toPoint = endPoint.position;
				fromPoint = startPoint;
			}
			// else, move to the start point
			else
			{
				toPoint = startPoint;
				fromPoint = endPoint.position;
			}
		}
		// start turning around
		// reorient self
		else if (startTurn && !turning)
		{
			startTurn = false;
			turning = true;
			fromRotation = xForm.rotation;
			rotLerp = 0.0f;
		}

		// move towards a point, if moving
		if (moving)
		{
			Move();
		}
		
		// perform rotation to reorientate
		if (turning)
		{
			Turn();
		}
	}	 
}
