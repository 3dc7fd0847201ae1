/*
 * Holds, as set in the Inspector, the pointer and visual components for the left controller, the
 * right controller and the mouse pointer.
 */
using InspectorToolkit;
using UnityEngine;

namespace Meldator.Interaction
{
    public class PointerCollectionData : MonoBehaviour
    {
        public PointerComponentsInfo leftController;
        public PointerComponentsInfo rightController;
        public PointerComponentsInfo editorOnlyMouse;
    }
}
