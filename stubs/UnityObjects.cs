// Stands in for Unity here: the scene objects, components, input and attributes that the scripts
// call. A host (the example or a test) builds the scene in code and calls the message methods
// (Awake, FixedUpdate, Update, LateUpdate, OnDestroy) with SendMessage, as Unity's player loop
// would. Transforms hold world values; the parent gives the hierarchy only.
using System;
using System.Collections.Generic;
using System.Reflection;
using Num = System.Numerics;

namespace UnityEngine
{
    /// <summary>
    /// Truth here only means the reference is not null. In Unity a destroyed object also converts
    /// to false, and this stub has no such state.
    /// </summary>
    public class Object
    {
        /// <summary>
        /// An object is true while it exists.
        /// </summary>
        public static implicit operator bool(Object obj) => obj is not null;
    }

    public class GameObject : Object
    {
        private readonly List<Component> components = new List<Component>();

        public string    name;
        public int       layer;
        public Transform transform  { get; }
        public bool      activeSelf { get; private set; } = true;

        public GameObject(string name)
        {
            this.name = name;
            transform = AddComponent<Transform>();
        }

        /// <summary>
        /// Only the flag changes. In Unity, deactivating also takes the children out of the active
        /// hierarchy and sends OnDisable, or OnEnable on activation.
        /// </summary>
        public void SetActive(bool value)
        {
            activeSelf = value;
        }

        public T AddComponent<T>() where T : Component, new()
        {
            var component = new T { gameObject = this };
            components.Add(component);
            component.OnAdded();
            return component;
        }

        /// <summary>
        /// Searches this object, then each parent up the hierarchy.
        /// </summary>
        public T GetComponentInParent<T>()
        {
            for (var current = transform; current != null; current = current.parent)
            {
                foreach (var component in current.gameObject.components)
                {
                    if (component is T found)
                    {
                        return found;
                    }
                }
            }
            return default;
        }

        /// <summary>
        /// Calls the parameterless method of that name, public or not, on each component that has
        /// one.
        /// </summary>
        public void SendMessage(string methodName)
        {
            // A component without the method is passed over silently. Unity's SendMessage by
            // default logs an error when no component on the object receives the message.
            foreach (var component in components.ToArray())
            {
                component.GetType()
                         .GetMethod(methodName, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null)
                         ?.Invoke(component, null);
            }
        }
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }
        public Transform  transform  => gameObject.transform;

        internal virtual void OnAdded()
        {
        }
    }

    public class Behaviour : Component
    {
    }

    public class MonoBehaviour : Behaviour
    {
    }

    public class Transform : Component
    {
        public Vector3    position;
        public Quaternion rotation   = Quaternion.identity;
        public Vector3    localScale = Vector3.one;

        public Transform parent  { get; private set; }
        public Vector3   forward => rotation * Vector3.forward;

        public void SetParent(Transform newParent)
        {
            parent = newParent;
        }

        public void SetPositionAndRotation(Vector3 newPosition, Quaternion newRotation)
        {
            position = newPosition;
            rotation = newRotation;
        }

        /// <summary>
        /// Uses localScale as the whole scale and ignores every parent. Unity's TransformPoint and
        /// worldToLocalMatrix also take in each parent's scale.
        /// </summary>
        private Num.Matrix4x4 LocalToWorld => Num.Matrix4x4.CreateScale(localScale.ToNumerics())
                                              * Num.Matrix4x4.CreateFromQuaternion(rotation.value)
                                              * Num.Matrix4x4.CreateTranslation(position.ToNumerics());

        public Vector3 TransformPoint(Vector3 point) => Vector3.From(Num.Vector3.Transform(point.ToNumerics(), LocalToWorld));

        public Matrix4x4 worldToLocalMatrix
        {
            get
            {
                Num.Matrix4x4.Invert(LocalToWorld, out var inverse);
                return new Matrix4x4 { value = inverse };
            }
        }
    }

    public class Collider : Component
    {
        public bool isTrigger;
    }

    /// <summary>
    /// Joins the scene that Physics casts against when it is added.
    /// </summary>
    public class SphereCollider : Collider
    {
        public Vector3 center;
        public float   radius = 0.5f;

        internal override void OnAdded()
        {
            Physics.sceneColliders.Add(this);
        }
    }

    public class Camera : Behaviour
    {
        public float fieldOfView   = 60f;
        public float nearClipPlane = 0.3f;
        /// <summary>
        /// Fixed sizes that the host may overwrite. In Unity, pixelWidth and pixelHeight are
        /// read-only and follow the render target.
        /// </summary>
        public int   pixelWidth    = 640;
        public int   pixelHeight   = 480;

        /// <summary>
        /// A perspective ray from the near plane through the screen point, (0, 0) being bottom
        /// left.
        /// </summary>
        public Ray ScreenPointToRay(Vector3 screenPosition)
        {
            var tanHalfFov = MathF.Tan(fieldOfView * MathF.PI / 360f);
            var onNearPlane = new Vector3((2f * screenPosition.x / pixelWidth - 1f) * tanHalfFov * pixelWidth / pixelHeight,
                                          (2f * screenPosition.y / pixelHeight - 1f) * tanHalfFov,
                                          1f) * nearClipPlane;
            var origin = transform.position + transform.rotation * onNearPlane;
            return new Ray(origin, origin - transform.position);
        }
    }

    public class LineRenderer : Component
    {
        private Vector3[] positions = new Vector3[0];

        public bool enabled = true;

        public void SetPositions(Vector3[] newPositions)
        {
            positions = (Vector3[])newPositions.Clone();
        }

        public Vector3 GetPosition(int index) => positions[index];
    }

    public struct LayerMask
    {
        public int value;

        public static implicit operator int(LayerMask mask) => mask.value;
        public static implicit operator LayerMask(int value) => new LayerMask { value = value };
    }

    public enum QueryTriggerInteraction
    {
        UseGlobal,
        Ignore,
        Collide,
    }

    /// <summary>
    /// Mouse values that the host sets.
    /// </summary>
    public static class Input
    {
        private static readonly HashSet<int> heldButtons = new HashSet<int>();

        public static Vector3 mousePosition    { get; set; }
        public static Vector2 mouseScrollDelta { get; set; }

        public static bool GetMouseButton(int button) => heldButtons.Contains(button);

        public static void SetMouseButton(int button, bool held)
        {
            if (held)
            {
                heldButtons.Add(button);
            }
            else
            {
                heldButtons.Remove(button);
            }
        }
    }

    public enum CursorLockMode
    {
        None,
        Locked,
        Confined,
    }

    public static class Cursor
    {
        public static bool           visible   { get; set; } = true;
        public static CursorLockMode lockState { get; set; }
    }

    public class TooltipAttribute : Attribute
    {
        public TooltipAttribute(string tooltip)
        {
        }
    }

    public class HeaderAttribute : Attribute
    {
        public HeaderAttribute(string header)
        {
        }
    }
}

namespace UnityEngine.Serialization
{
    public class FormerlySerializedAsAttribute : Attribute
    {
        public FormerlySerializedAsAttribute(string oldName)
        {
        }
    }
}
