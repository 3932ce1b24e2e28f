using UnityEngine;
using System;

public  static class AspectRatio
{
    public static Vector2 GetCurrentAspectRatio() {
		return GetAspectRatio (Screen.width, Screen.height);
    }
   
		// Get 2 numbers that represents the aspect ratio
    public static Vector2 GetAspectRatio(int x, int y) {
        float v = (float)x / (float)y;
        int s = 0;
        do {
            s++;
        } while (System.Math.Round(v * s, 2) != Mathf.RoundToInt(v * s));
        return new Vector2((float)System.Math.Round(v * s, 2), (float)s);
    }
  
    //same as above but input parameter is Vector2
    public static Vector2 GetAspectRatio(Vector2 xy) {
        float v = xy.x / xy.y;
        int s = 0;
        do {
            s++;
        } while (System.Math.Round(v * s, 2) != Mathf.RoundToInt(v * s));
        return new Vector2((float)System.Math.Round(v * s, 2), (float)s);
    }
    
    // same as 2 above but with debug i.e. aspect ratio displayed in debug log
    public static  Vector2 GetAspectRatio(int x, int y, bool debug) { 
		float v = (float)x / (float)y;
		int s = 0;
		do {
			s++;
		} while (System.Math.Round (v * s, 2) != Mathf.RoundToInt (v * s));
		if (debug) {
			Debug.Log ("Aspect ratio is " + v * s + ":" + s + " (Resolution: " + x + "x" + y + ")");
		}
		return new Vector2 ((float)System.Math.Round (v * s, 2), (float)s);
	}

    //same as above but input parameter is Vector2
    public static Vector2 GetAspectRatio(Vector2 xy, bool debug) {
        float v = xy.x / xy.y;
        int s = 0;
        do {
            s++;
        } while (System.Math.Round(v * s, 2) != Mathf.RoundToInt(v * s));
        if (debug) {
			Debug.Log("Aspect ratio is " + v * s + ":" + s + " (Resolution: " + xy.x + "x" + xy.y +")");
        }
        return new Vector2((float)System.Math.Round(v * s, 2), (float)s);
    }
}
