/*
 * Reports each bullet trigger hit as its index through the Hit action; SetIndex also scales its
 * light to 4.
 */
using UnityEngine;

public class CthulhuJoint : MonoBehaviour
{
    public System.Action<int> Hit;

    int index = 0;

    public LightEntity light;

    public void SetIndex(int i)
    {
        index = i;
        light.Scale = 4;
    }

    void OnTriggerEnter(Collider c)
    {
        if (!c.CompareTag("Bullet"))
        {
            return;
        }

        if (Hit != null)
        {
            Hit(index);
        }
    }

}
