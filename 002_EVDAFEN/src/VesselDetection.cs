/*
 * Sets AwareOfVessel while the vessel is within 240 units and clears it only after more than 5
 * seconds out of range.
 */
using UnityEngine;
public class VesselDetection : MonoBehaviour {
	
	public bool AwareOfVessel;
	
	float squaredRange;
	
	float timeSinceLastDetection;
	
	Transform _transform;
	
	void Awake()
	{
		AwareOfVessel = false;
		
		// Kept squared so Update can compare sqrMagnitude without a square root.
		squaredRange = 240*240;
		
		_transform = this.transform;
	}
	
	// Update is called once per frame
	void Update () 
	{
		
		if (World.vessel == null)
			return;
		
		bool newDetection = ((_transform.position - World.vessel.transform.position).sqrMagnitude <= squaredRange);
		
		if (newDetection)
		{
			timeSinceLastDetection = 0;
			AwareOfVessel = true;
		}
		else
		{
			timeSinceLastDetection += Time.deltaTime;
			
			if (timeSinceLastDetection > 5)
				AwareOfVessel = false;
		}
	}
}
