/*
 * A one-dimensional scroll body: SpringToTarget adds velocity in proportion to the distance from a
 * target, and Update damps velocity by drag per second and then moves position by it.
 */
using UnityEngine;

public class ScrollPhysics {
  public float position;
  public float velocity;
  public float spring = 10.5f;
  public float drag = 0.3f;
  
  public void Update(float time) {
    // With drag 5 at 60 frames per second, velocity keeps about 92% each frame.
    velocity *= 1 - (drag * time);
    position += velocity * time;
  }
  
  public void SpringToTarget(float targetPosition, float time) {
    velocity += ((targetPosition - position ) * (spring * time));
  }
}
