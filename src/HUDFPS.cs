/*
 * Shows an averaged frame rate on a TextMesh, refreshed once per interval and coloured by how high
 * it is.
 */
using UnityEngine;
using System;

public class HUDFPS : MonoBehaviour
{
	// Shows an FPS counter on a TextMesh.
	// It calculates frames/second over each updateInterval,
	// so the display does not keep changing wildly.
	public TextMesh labelMesh;
	public float updateInterval = 0.5f;
	float accum = 0; // FPS accumulated over the interval
	int frames = 0; // Frames drawn over the interval
	float timeleft; // Left time for current interval
	
	void Start()
	{
		timeleft = updateInterval; 
	}
	
	void Update()
	{
		timeleft -= Time.deltaTime;
		// Each frame adds its own rate scaled by timeScale; at timeScale 1 and deltaTime 0.02 it
		// adds 50, and the shown value is accum divided by frames.
		accum += Time.timeScale/Time.deltaTime;
		++frames;
		
		// Interval ended - update GUI text and start new interval
		if( timeleft <= 0.0 )
		{
			// display two fractional digits (f2 format)
			float fps = accum/frames;
			labelMesh.text = System.String.Format("FPS {0:F2}",fps);
			
			// Below 10 is red, 10 up to but not including 30 is yellow, 30 and above is green.
			if(fps < 10)
				labelMesh.color = Color.red;
			else
			if(fps < 30)
				labelMesh.color = Color.yellow;
			else
				labelMesh.color = Color.green;
			timeleft = updateInterval;
			accum = 0.0f;
			frames = 0;
		}
	}
}
