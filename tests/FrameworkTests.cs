/*
 * Exercises the framework's building blocks: the start-up view, the enum-keyed event bus, dispatch
 * from another thread onto the main thread, one-shot and looping clocks, and the generic state
 * machine. Engine-bound tests run inside MainThread.Run or MainThread.InApp and advance simulated
 * time with EngineLoop.Run, so each timing below is in those seconds.
 */
using System.Collections.Generic;
using System.Linq;

using UnityEngine;
using Xunit;

using Base.TOOL;
using COMMON;

namespace Tests
{
    public class FrameworkTests
    {
        /// <summary>
        /// Both enums give their member the value 1, so the event bus test can check that equal
        /// numbers from different enum types stay separate keys.
        /// </summary>
        private enum TestEvent
        {
            A = 1
        }

        private enum OtherEvent
        {
            B = 1
        }

        [Fact]
        public void StartOpensTheFirstViewUnderTheUIRoot()
        {
            MainThread.InApp(() =>
            {
                Assert.NotNull(LOGIC.LogicRoot.Instance);
                Assert.NotNull(GameObject.Find("UIViewRoot/ViewMenu"));
            });
        }

        [Fact]
        public void EventBusKeepsEnumsApartAndSkipsHandlersRemovedDuringDispatch()
        {
            MainThread.Run(() =>
            {
                List<string> calls = new List<string>();
                BaseEventMachine.OnEvent second = args => calls.Add("second");
                BaseEventMachine.OnEvent first = null;
                // first is declared before it is assigned so its own body can name it when it
                // unregisters.
                first = args =>
                {
                    calls.Add("first " + args[0]);
                    EventMachine.Unregister(TestEvent.A, first);
                    EventMachine.Unregister(TestEvent.A, second);
                };
                BaseEventMachine.OnEvent other = args => calls.Add("other");
                EventMachine.Register(TestEvent.A, first);
                EventMachine.Register(TestEvent.A, second);
                EventMachine.Register(OtherEvent.B, other);

                // Trace: sending 7 calls first, which removes itself and second before second
                // runs, so second never records. Sending 8 finds no handlers, and other, keyed by
                // OtherEvent.B, is not reached by TestEvent.A despite the shared value 1. That
                // leaves only "first 7".
                EventMachine.SendEvent(TestEvent.A, 7);
                EventMachine.SendEvent(TestEvent.A, 8);
                EventMachine.Unregister(OtherEvent.B, other);

                Assert.Equal(new[] { "first 7" }, calls);
            });
        }

        [Fact]
        public void AnActionFromAnotherThreadThatThrowsLeavesTheLaterOnesRunning()
        {
            MainThread.InApp(() =>
            {
                bool ran = false;
                System.Threading.Thread worker = new System.Threading.Thread(() =>
                {
                    // The first queued action throws, and the test passes only if the dispatcher
                    // still runs the second one.
                    ValnoRex.BRIRERELThreading.DispatchOnMainThread(() => { throw new System.InvalidOperationException("a failing push"); });
                    ValnoRex.BRIRERELThreading.DispatchOnMainThread(() => ran = true);
                });
                worker.Start();
                // Join makes sure both actions are queued before the loop is pumped for 0.2
                // seconds.
                worker.Join();
                EngineLoop.Run(0.2f);
                Assert.True(ran);
            });
        }

        [Fact]
        public void ClockFiresOnceAfterItsTimeAndLoopClockRepeatsUntilDestroyed()
        {
            MainThread.Run(() =>
            {
                int once = 0;
                int loop = 0;
                ClockMachine.It.CreateClock(0.5f, () => once++);
                ClockMachine.It.CreateLoopClock("test-loop", 0.2f, () => loop++);

                // Trace: at 0.4 s the 0.5 s clock has not fired, while the 0.2 s loop has fired at
                // 0.2 and 0.4. The next 0.2 s reaches 0.6 s, which fires the one-shot once and the
                // loop a third time.
                EngineLoop.Run(0.4f);
                Assert.Equal(0, once);
                EngineLoop.Run(0.2f);
                Assert.Equal(1, once);
                Assert.Equal(3, loop);

                // Once the loop is destroyed by its name, a further second adds no calls, and the
                // one-shot stays at 1.
                ClockMachine.It.DestroyClock("test-loop");
                EngineLoop.Run(1f);
                Assert.Equal(1, once);
                Assert.Equal(3, loop);
            });
        }

        /// <summary>
        /// Logs each state callback, with the state's name, into the list the machine passes to
        /// every state.
        /// </summary>
        private class Recorder : State<List<string>>
        {
            private readonly string mName;

            public Recorder(string name)
            {
                mName = name;
            }

            public override void Enter(List<string> log)
            {
                log.Add("enter " + mName);
            }

            public override void Execute(List<string> log)
            {
                log.Add("execute " + mName);
            }

            public override void Exit(List<string> log)
            {
                log.Add("exit " + mName);
            }
        }

        [Fact]
        public void StateMachineExitsTheCurrentStateBeforeEnteringTheNext()
        {
            List<string> log = new List<string>();
            StateMachine<List<string>> machine = new StateMachine<List<string>>(log);
            machine.Add(TestEvent.A, new Recorder("a"));
            machine.Add(OtherEvent.B, new Recorder("b"));

            machine.SetCurrentState(TestEvent.A);
            machine.Update();
            machine.ChangeState(OtherEvent.B);
            machine.Update();

            // SetCurrentState enters a, Update executes a, ChangeState exits a before it enters b,
            // and the last Update executes b.
            Assert.Equal(new[] { "enter a", "execute a", "exit a", "enter b", "execute b" }, log);
        }
    }
}
