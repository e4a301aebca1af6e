/*
 * Rotating windmill hazard made of rods spaced evenly around a hub, each carrying a row of bullet
 * objects, with a trigger capsule sized to reach the outermost bullet. Entity parameters set the
 * rod and bullet counts, spacing, speed and starting angle, and CreateArms then rebuilds the rods
 * and bullets as children of Arms. Update turns Arms from Time.time, and a difficulty signal
 * scales the speed. While the player stays in the trigger and is not falling, each arm is
 * sphere-cast against layer 9, and the first hit reports a bullet collision to the vessel and
 * plays a sound.
 */
using UnityEngine;

public class Windmill : Entity, IFreezable {

	public int numberOfRods = 3;
	public int numberOfBullets = 7;
	public float bulletSpacing = 20;
	protected float rotationSpeed = 1;
	protected float originalRotationSpeed = 1;
	public GameObject Arms;
    public float rotationOffset;
    public AudioClip Sfx;

    protected Transform _armsTransform;
    /// <summary>
    /// The transform is cached on first use; Arms must be assigned before this is read.
    /// </summary>
    public Transform armsTransform { get { if (_armsTransform == null) _armsTransform = Arms.transform; return _armsTransform; } }
	protected Transform _transform;
	protected float _z;

	public virtual void Start() {

		World.SignalDifficultyChanged += SetDifficultyTo;
        
		// Both speeds come from the parameter, so difficulty scaling is always relative to that
		// value.
		rotationSpeed = originalRotationSpeed = GetParameterFloat("rotationspeed");

		_transform = transform;
		_z = transform.position.z;
	}

    void OnDisable() {
		World.SignalDifficultyChanged -= SetDifficultyTo;
	}

    public virtual void Update() {
        if (IsPooled) return;
		// The angle comes from absolute time rather than an accumulated sum: degrees =
		// rotationSpeed × Time.time × −98.25, so speed 1 at 2 s gives −196.5. A speed change
		// therefore jumps the angle at once.
		armsTransform.localRotation = Quaternion.AngleAxis(rotationSpeed * Time.time * 30 * -3.275f, Vector3.forward);
	}

	protected virtual void SetDifficultyTo(float delta) {
		// delta is a multiplier on the original speed; for example, an original speed of 1.5 with
		// delta 2 gives 3.
		rotationSpeed = originalRotationSpeed * delta;
	}

	void OnTriggerStay(Collider other) {
		if(!other.CompareTag("Player"))return;
		if(World.vessel.IsFalling) return;

		float armsDistanceFromOrigo = 48;
		// This is the sweep length from a start point 48 units out. With 7 bullets spaced 20 apart
		// it is 112, so the 16-radius sphere sweeps from 48 to 160, where the last bullet sits.
		float radius = bulletSpacing*(numberOfBullets-1) - 8;//compensation for collider being a bit bigger than the bullets

		Ray ray = new Ray(Vector3.zero, Vector3.right);
		// The mask selects only physics layer 9.
		int raycastLayer = (1<<9);
		Vector3 pos = _transform.position;
		for(int i=0;i<numberOfRods;i++){
			// The first numberOfRods children of Arms are taken to be the rods; GetChild throws if
			// there are fewer.
			Transform arm = armsTransform.GetChild(i);
			ray.direction = arm.right;
			ray.origin = pos + ray.direction*armsDistanceFromOrigo;
			if(Physics.SphereCast(ray,16,radius,raycastLayer)){
                if(World.vessel.TriggerBulletCollision()){EVDAFEN.Audio.Play("windmill",Sfx,pos);}
				// The first hit ends the check, so one call reports at most one collision.
				return;
			}
		}


	}

	void OnDrawGizmosSelected() {
		Gizmos.color = Color.red;

		float armsDistanceFromOrigo = 48;//40+8
		// Here radius is a distance from the hub rather than a sweep length; with the defaults the
		// drawn line ends 152 from the hub.
		float radius = 40 + bulletSpacing*(numberOfBullets-1) - 8;//compensation for collider being a bit bigger than the bullets

		for(int i=0;i<numberOfRods;i++){
			Transform arm = Arms.transform.GetChild(i);
			Vector3 pos				= gameObject.transform.position;
			Gizmos.DrawWireSphere(pos + arm.right*armsDistanceFromOrigo,16);
			Gizmos.DrawWireSphere(pos + arm.right*radius,16);
			Gizmos.DrawLine(pos + arm.right*armsDistanceFromOrigo,pos + arm.right*radius);
		}
	}
    public override void InitParametersInEditor() {
        base.InitParametersInEditor();
        InitParameters(false);
    }

    public override void InitParametersInRuntime() {
        base.InitParametersInRuntime();
        InitParameters(true);
    }

    private void InitParameters(bool IsRuntime){
		numberOfRods = GetParameterInt("numberofrods");
		numberOfBullets = GetParameterInt("numberofbullets");
		bulletSpacing = GetParameterInt("bulletspacing");
		rotationSpeed = GetParameterFloat("rotationspeed");
        // The parameter is in turns and becomes radians: 0.25 gives π/2.
        rotationOffset = GetParameterFloat("rotationoffset")*Mathf.PI*2;
		CreateArms(IsRuntime);
	}

	public void CreateArms(bool IsRuntime){

		//add scalable collider
		CapsuleCollider collider = gameObject.GetComponent<CapsuleCollider>();
		if(collider == null) collider = gameObject.AddComponent<CapsuleCollider>();
		// With the defaults the radius is 40 + 20×6 = 160 and the height is 256 + 320 = 576.
		collider.radius = 40 + bulletSpacing*(numberOfBullets-1);
		collider.height = 256 + collider.radius * 2;
		collider.isTrigger = true;

		//create bullets
		//delete previous bullets and rods
		WindmillBullet[] bullets = GetComponentsInChildren<WindmillBullet>();
		// DestroyImmediate removes old bullets and rods at once, so repeated calls do not stack
		// duplicates and the new rods are the only children that GetChild finds later.
		foreach(WindmillBullet child in bullets){ if(child != null && child.gameObject != null) DestroyImmediate(child.gameObject);}

		WindmillRod[] rods = GetComponentsInChildren<WindmillRod>();
		foreach(WindmillRod child in rods){ if(child != null && child.gameObject != null) DestroyImmediate(child.gameObject);}

		for(int i=0; i < numberOfRods; i++){
			float distanceFromCenter = 40;
            // The angles are in radians; with 3 rods and no offset they are 0, about 2.094 and
            // about 4.189.
            float rotation = rotationOffset + i*(Mathf.PI*2/numberOfRods);

			GameObject go = null;
			if(IsRuntime){
				go = LevelEP2Runtime.Instatiate("Assets/Prefabs/Entities/WindmillRod.prefab");
			}
			else{
				go = InstatiatePrefab("Assets/Prefabs/Entities/WindmillRod.prefab");
			}

			go.transform.parent = Arms.transform;
			// An angle of 0 gives the identity rotation; the rod's real direction is set by
			// RotateAround below.
			go.transform.localRotation = Quaternion.AngleAxis(0, Vector3.up);
			go.transform.localPosition = new Vector3(0,0,-10);
			go.GetComponent<WindmillRod>().SetNumberOfBullets(numberOfBullets,bulletSpacing);

			for(int j=0; j < numberOfBullets; j++){
				GameObject bullet = null;
				if(IsRuntime){
					bullet = LevelEP2Runtime.Instatiate("Assets/Prefabs/Entities/WindmillBullet.prefab");
				}
				else{
					bullet = InstatiatePrefab("Assets/Prefabs/Entities/WindmillBullet.prefab");
				}
				bullet.transform.parent = go.transform;
				bullet.transform.localRotation = Quaternion.AngleAxis(0, Vector3.up);
				// Bullets sit at 40, 40 + spacing and so on; spacing 20 with 7 bullets gives 40 to
				// 160.
				bullet.transform.localPosition = new Vector3(distanceFromCenter,2,0);

				distanceFromCenter += bulletSpacing;


			}
			// The two-argument RotateAround takes its angle in radians about a world axis through
			// the origin, which is why rotation was built from PI.
			go.transform.RotateAround(Vector3.up, rotation);
		}
	}

    static GameObject InstatiatePrefab(string path) {
        
        return null;
    }
}
