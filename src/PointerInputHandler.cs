/*
 * Copies device input into pointer input state. Each FixedTick it polls every registered source
 * and writes trigger, joystick, submit and scroll into the PointerInputInfo paired with it,
 * flagging whether a button edge occurred.
 */
using System.Collections.Generic;

namespace Meldator.Interaction
{
    public class PointerInputHandler : ILogicLifecycle<PointerInputHandler>
    {
        private HashSet<InputAndDataSource> inputDataSources;
        
        public PointerInputHandler Start()
        {
            inputDataSources = new HashSet<InputAndDataSource>(2);
            return this;
        }

        public void End()
        {
            inputDataSources.Clear();
        }

        public void FixedTick()
        {
            foreach (var inputAndDataSource in inputDataSources)
            {
                var changedThisFrame = false;
                // inputInfo is a class reference, so writes here go straight into the pointer's
                // currentState.input.
                var info = inputAndDataSource.inputInfo;
                var source = inputAndDataSource.dataSource;
                changedThisFrame |= info.trigger.UpdateState(source.Trigger);
                info.joystick = source.Joystick;
                changedThisFrame |= info.uiSubmit.UpdateState(source.UISubmit);
                info.uiScroll = source.UIScroll;

                // Only trigger and submit edges count here; joystick or scroll changes alone leave
                // this false.
                info.didMeaningfullyChangeThisFrame = changedThisFrame;
            }
        }

        public void RegisterPointerAndInput(PointerData pointer, IPointerInputDataSource inputDataSource)
        {
            // Captures the input object that exists now, so PointerData.Setup must already have
            // run. Registering the same pair twice stores it once, by struct equality.
            inputDataSources.Add(new InputAndDataSource(pointer.currentState.input, inputDataSource));
        }
        
        private struct InputAndDataSource
        {
            public readonly PointerInputInfo inputInfo;
            public readonly IPointerInputDataSource dataSource;

            public InputAndDataSource(PointerInputInfo inputInfo, IPointerInputDataSource dataSource)
            {
                this.inputInfo = inputInfo;
                this.dataSource = dataSource;
            }
        }
    }
}
