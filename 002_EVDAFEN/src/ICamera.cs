using UnityEngine;

/// <summary>
/// Positions are 2D: x is world x and y is world z.
/// </summary>
public interface ICamera
{
    ICamera _parent { get; set; }

    // Resets the camera state
    void Reset();

    // Disposes this camera
    void Remove();

    // Update should be called once per frame
    void UpdateCamera();

    // Notify this camera to cascade updates to all children cameras
    void UpdateCascading();

    // Retrieves the world position of the camera
    Vector2 WorldPos();

    // Sets the world position of the camera
    void SetWorldPos(Vector2 pos);
}
