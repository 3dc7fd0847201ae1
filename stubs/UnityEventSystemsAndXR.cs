// Stands in for Unity here: the UI event data that the pointers hand over, and the XR devices,
// whose feature values the host sets.
using System.Collections.Generic;

namespace UnityEngine.EventSystems
{
    public class EventSystem : MonoBehaviour
    {
    }

    public struct RaycastResult
    {
        public Vector3 worldPosition;
        public Vector3 worldNormal;
    }

    public class PointerEventData
    {
        public int              pointerId;
        public Vector2          position;
        public Vector2          pressPosition;
        public Vector2          scrollDelta;
        public bool             dragging;
        public float            clickTime;
        public GameObject       pointerEnter;
        public GameObject       pointerPress;
        public GameObject       rawPointerPress;
        public GameObject       pointerDrag;
        public RaycastResult    pointerPressRaycast;
        public RaycastResult    pointerCurrentRaycast;
        public List<GameObject> hovered = new List<GameObject>();

        /// <summary>
        /// The event system argument is ignored here, while Unity's base event data keeps it.
        /// </summary>
        public PointerEventData(EventSystem eventSystem)
        {
        }
    }
}

namespace UnityEngine.XR
{
    public enum XRNode
    {
        LeftHand,
        RightHand,
    }

    public struct InputFeatureUsage<T>
    {
        public string name;

        public InputFeatureUsage(string usageName)
        {
            name = usageName;
        }
    }

    public static class CommonUsages
    {
        public static readonly InputFeatureUsage<float>   trigger         = new InputFeatureUsage<float>("Trigger");
        public static readonly InputFeatureUsage<Vector2> primary2DAxis   = new InputFeatureUsage<Vector2>("Primary2DAxis");
        public static readonly InputFeatureUsage<bool>    primaryButton   = new InputFeatureUsage<bool>("PrimaryButton");
        public static readonly InputFeatureUsage<bool>    secondaryButton = new InputFeatureUsage<bool>("SecondaryButton");
    }

    public struct InputDevice
    {
        private static readonly Dictionary<(XRNode, string), object> featureValues = new Dictionary<(XRNode, string), object>();

        private readonly XRNode node;

        internal InputDevice(XRNode node)
        {
            this.node = node;
        }

        /// <summary>
        /// False, with the default value, for a feature that the host has not set.
        /// </summary>
        public bool TryGetFeatureValue<T>(InputFeatureUsage<T> usage, out T value)
        {
            var found = featureValues.TryGetValue((node, usage.name), out var stored);
            value = found ? (T)stored : default;
            return found;
        }

        /// <summary>
        /// The host's side: what the device reports from now on.
        /// </summary>
        public void SetFeatureValue<T>(InputFeatureUsage<T> usage, T value)
        {
            featureValues[(node, usage.name)] = value;
        }
    }

    public static class InputDevices
    {
        /// <summary>
        /// Any node gives a device here that reads whatever the host set; Unity returns an invalid
        /// device, whose reads fail, when nothing is at the node.
        /// </summary>
        public static InputDevice GetDeviceAtXRNode(XRNode node) => new InputDevice(node);
    }
}
