/*
 * Bit flags for up to four pointer device buttons, which can be combined; for example, One | Three
 * is 5.
 */
using UnityEngine;
using System;

namespace Meldator.Interaction
{
    [Flags]
    public enum PointerDeviceButtonFlags
    {
        None,
        One = 1 << 0,
        Two = 1 << 1,
        Three = 1 << 2,
        Four = 1 << 3,
    }
}
