// Stand-in for Prime31's plug-in base classes: the demo GUI behaviour that FacebookGUIManager and
// TwitterGUIManager derive from. It draws nothing.
using UnityEngine;

namespace Prime31
{
    public class MonoBehaviourGUI : MonoBehaviour
    {
    }
}
