using System;
using UnityEngine;

namespace Meldator.Interaction
{
    /// <summary>
    /// Makes a 3D object and its child colliders a pointer target; game code subscribes to its
    /// hover and click events.
    /// </summary>
    public class Selectable3D : MonoBehaviour
    {
        public event Action<HoverEnterEventArgs> HoverEntered;
        public event Action<HoverExitEventArgs>  HoverExited;
        public event Action<ClickEventArgs>      Clicked;

        public void TriggerHoverEnter(HoverEnterEventArgs args)
        {
            HoverEntered?.Invoke(args);
        }

        public void TriggerHoverExit(HoverExitEventArgs args)
        {
            HoverExited?.Invoke(args);
        }

        public void TriggerClick(ClickEventArgs args)
        {
            Clicked?.Invoke(args);
        }
    }
}
