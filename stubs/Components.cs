// Stand-in for the plain components that src/ uses: the engine's UI and EventSystems, TextMeshPro (TMPro),
// Cinemachine's camera and Netcode's UnityTransport.
using UnityEngine;

namespace UnityEngine.UI
{
    public class Slider : Component
    {
        /// <summary>
        /// The engine's Slider clamps value between its minimum and maximum, but this stub stores
        /// any float.
        /// </summary>
        public float value;
    }

    public class Scrollbar : Component
    {
        public float value;
    }
}

namespace UnityEngine.EventSystems
{
    public class EventSystem : MonoBehaviour
    {
        public static EventSystem current;
        public GameObject currentSelectedGameObject { get; private set; }

        public void SetSelectedGameObject(GameObject selected) => currentSelectedGameObject = selected;

        void OnEnable() => current = this;
    }
}

namespace TMPro
{
    public class TMP_InputField : Component
    {
        public string text = "";
    }

    public class TextMeshProUGUI : Component
    {
        public string text;
        public Color32 color;
    }
}

namespace Cinemachine
{
    public class CinemachineFreeLook : Component
    {
        public int Priority;
    }
}

namespace Unity.Netcode.Transports.UTP
{
    public class UnityTransport : Component
    {
    }
}
