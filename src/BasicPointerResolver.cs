/*
 * Keeps a record of id and handedness for each pointer, keyed by pointer id, so other code can
 * look up a pointer's BasicPointerInfo from its id.
 */
using System.Collections.Generic;

namespace Meldator.Interaction
{
    public class BasicPointerResolver : ILogicLifecycle<BasicPointerResolver>
    {
        private Dictionary<int, BasicPointerInfo> pointerInfos;

        public BasicPointerResolver Start()
        {
            pointerInfos = new Dictionary<int, BasicPointerInfo>();
            return this;
        }

        public void End()
        {
            pointerInfos.Clear();
        }

        public void AddPointerInfo(BasicPointerInfo pointerInfo)
        {
            // Start must have run first. Dictionary.Add throws if this pointer id is already
            // registered.
            pointerInfos.Add(pointerInfo.pointerId, pointerInfo);
        }

        public bool TryGetPointerInfo(int pointerId, out BasicPointerInfo pointerInfo)
        {
            return pointerInfos.TryGetValue(pointerId, out pointerInfo);
        }
    }
}
