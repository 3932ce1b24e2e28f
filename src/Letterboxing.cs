using UnityEngine;

public class Letterboxing : MonoBehaviour {

  const float KEEP_ASPECT = 16.0f / 9.0f;

  void Start() {
    
    var cam = GetComponent<Camera> ();
		float aspectRatio = (float)Screen.width / (float)Screen.height;
		// Below 16:9, e.g. 4:3, closeAspect is 0.75 and a 0.125 band is cut top and bottom; above
		// it the bands are cut left and right instead.
		float closeAspect = aspectRatio / KEEP_ASPECT;
		float border = 1 - closeAspect;

      if (closeAspect <= 1) {
        cam.rect = new Rect (0,border/2, 1, 1f - border);
      } else {
        border = 1 - 1 / closeAspect;
        cam.rect = new Rect (border/2, 0, 1f - border, 1);
      }
  }
}
