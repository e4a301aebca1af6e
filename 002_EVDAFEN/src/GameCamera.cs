using UnityEngine;
using System.Collections.Generic;

// Base camera
// A camera in theory has a watch (where it's looking),
// and a position (where the camera is placed).

// This logic has been changed so we are moving the position instead of the watch.
public class GameCamera : ICamera
{
    /// <summary>
    /// Lower values take precedence in CameraManager's layers.
    /// </summary>
    public const int CAMERA_PRIORITY_CINEMATIC = 1;
    public const int CAMERA_PRIORITY_ACTION = 2;

    // Since we are not using a scene tree graph, the local camera position will be handled here
    protected Vector2 localPos;

    // Parent camera for this camera
	public ICamera _parent { get; set; }

	public ICamera Parent
	{
	    get { return _parent; }
	}

	List<ICamera> _children;

	public GameCamera(Vector2 p)
	{
		_children = new List<ICamera>();

		localPos = p;
	}

    // Resets the camera state
    public virtual void Reset()
    {
    }

    // Removes this camera from the scene
    // If this is a child camera to another camera, removal may not make sense and doesn't
    // actually destroy anything at this level.
    public virtual void Remove()
    {
        
    }

    // Update the camera
    public virtual void UpdateCamera()
    {
        
    }

    // Updates the camera and its children
    public void UpdateCascading()
    {
        UpdateCamera();
        for (int i = 0; i < _children.Count; i++)
        {
            _children[i].UpdateCascading();
        }
    }
        
    // Gets the world position from this camera
	public Vector2 WorldPos()
	{
		if (Parent != null)
		{
		    // We want to get the parent's world position and offset by our local offset
            return Parent.WorldPos() + localPos;
		}

        return localPos;
	}

    // Sets the world position
    public void SetWorldPos(Vector2 newPosition)
    {
        if (newPosition.y == 0)
        {
            Debug.Log("Debug this");
        }

        if (_parent != null)
        {
            localPos = newPosition - _parent.WorldPos();
        }
        else
        {
            localPos = newPosition;
        }
    }

    public void AddChild(ICamera pChild)
	{
		pChild._parent = this;

		_children.Add(pChild);
	}
}
