/*
 * Serializable pair of a pointer's data and its visual, grouped so both can be assigned together
 * in the Inspector.
 */
using System;
using UnityEngine;
using UnityEngine.Serialization;

namespace Meldator.Interaction
{
    [Serializable]
    public struct PointerComponentsInfo
    {
        [FormerlySerializedAs("pointerInstance")]
        [Header("PointerData Elements")]
        public PointerData pointerData;
        [FormerlySerializedAs("visual")]
        public PointerVisualData pointerVisualData;
    }
}
