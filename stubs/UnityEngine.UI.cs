// Stand-in for Unity's UI package (UnityEngine.UI): the Button and Toggle of the settings screen.
using UnityEngine.Events;

namespace UnityEngine.UI
{
    public class Button : MonoBehaviour
    {
    }

    public class Toggle : MonoBehaviour
    {
        bool on = true;
        public bool interactable = true;
        public UnityEvent<bool> onValueChanged = new UnityEvent<bool>();

        // A change of the value tells the listeners, as in the engine.
        public bool isOn
        {
            get { return on; }
            set
            {
                if (on == value)
                    return;
                on = value;
                onValueChanged.Invoke(value);
            }
        }
    }
}
