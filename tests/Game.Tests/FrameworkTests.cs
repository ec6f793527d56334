/*
 * Tests the staged start-up framework through small fixture components. In these components the
 * extended awake runs as a coroutine, and the component is enabled once that coroutine finishes.
 * The fixtures also cover services looked up by name or by hierarchy, a singleton system, data
 * bindings, and the custom coroutines and wait instructions. Each test creates fixtures with Make,
 * which can set serialized fields by name before set-up runs, and then advances the game loop with
 * Frames. StagedBehaviour's Gate keeps set-up open until the test calls SetDone. The assertions
 * expect that call to finish set-up within the call itself. The dependency queue test drives
 * DependencySynchronizer directly, with no scene objects.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Example;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using ZALVETIA.Essentials;
using ZALVETIA.Essentials.Coroutines.CustomCoroutines;
using ZALVETIA.Essentials.Dependency;

namespace Game.Tests
{
    /// <summary>
    /// Set-up waits on two frames and on an external gate together, so a test decides exactly when
    /// it completes; the counters record how often each hook fires.
    /// </summary>
    public class StagedBehaviour : InitializationBehaviour
    {
        /// <summary>
        /// WaitAll needs this as well as the two frames, so no number of frames alone completes
        /// set-up.
        /// </summary>
        public readonly Yield Gate = new Yield();
        /// <summary>
        /// Set through Make's field list before set-up runs, so the throw happens inside AwakeEx
        /// and the state ends in Error rather than escaping to the test.
        /// </summary>
        public bool ThrowInAwakeEx;
        /// <summary>
        /// Lets the lock test tell whether AwakeEx has begun at all while its start is still
        /// queued.
        /// </summary>
        public bool AwakeExRan;
        public int EnableExCount;
        public int ServiceChangedCount;

        protected override IEnumerable AwakeEx()
        {
            // Yielding the base enumerable runs the base set-up to its end before the flag and the
            // throw.
            yield return base.AwakeEx();
            AwakeExRan = true;
            if (ThrowInAwakeEx)
                throw new InvalidOperationException("set-up failed");
            // With the gate opened after three frames, the frame branch has long finished, so
            // SetDone is the last piece WaitAll needs.
            yield return WaitAll(WaitFrames(2), WaitGate());
        }

        private static IEnumerable WaitFrames(int count)
        {
            for (var i = 0; i < count; i++)
                yield return null;
        }

        private IEnumerable WaitGate()
        {
            yield return Gate;
        }

        /// <summary>
        /// Expected to run once, when the framework enables the behaviour after set-up, not when
        /// the component is first created.
        /// </summary>
        protected override void OnEnableEx() => EnableExCount++;

        protected override void OnServiceChanged() => ServiceChangedCount++;
    }

    /// <summary>
    /// A service holding a value; it finishes its set-up after two frames.
    /// </summary>
    public class ValueService : InitializationBehaviour
    {
        public int Value;

        protected override IEnumerable AwakeEx()
        {
            yield return base.AwakeEx();
            yield return null;
            yield return null;
        }
    }

    public class ServiceUser : InitializationBehaviour
    {
        /// <summary>
        /// Left unset, GetService takes the nearest service in the hierarchy, as the child case in
        /// the service test expects.
        /// </summary>
        [SerializeField] private string serviceName;
        /// <summary>
        /// Filled as soon as set-up starts, before the service itself is ready, so the test can
        /// compare it while the user is still disabled.
        /// </summary>
        [Injected] public ValueService Service;
        public readonly List<bool> ServiceChanges = new List<bool>();

        protected override IEnumerable AwakeEx()
        {
            // Both run in parallel and the user finishes only after both; a failed lookup fails
            // the whole set-up.
            yield return WaitAll(base.AwakeEx(), GetService(out Service, serviceName));
        }

        /// <summary>
        /// HasChanged is asked about this service; the test expects one true when set-up completes
        /// and one more for each frame in which the service was marked changed.
        /// </summary>
        protected override void OnServiceChanged() => ServiceChanges.Add(HasChanged(Service));
    }

    public class TestSystem : SingletonSystem<TestSystem>
    {
    }

    public class ValueBinding : ServiceToBinding<ValueService, int>
    {
        protected override int GetData(ValueService source) => source.Value;
    }

    public class IntToTextBinding : BindingToBinding<int, string>
    {
        /// <summary>
        /// A source value of 5 becomes "n5".
        /// </summary>
        protected override string GetData(int source) => "n" + source;
    }

    /// <summary>
    /// As the binding test uses it, a click copies the first source's data to the second; with
    /// unsetBySelf, a click while both already hold the same data unsets the target.
    /// </summary>
    public class IntButton : SetBindingDataButton<int>
    {
    }

    public class CoroutineHost : MonoBehaviour
    {
    }

    public class FrameworkTests : EngineTest
    {
        [Fact]
        public void StagedStartUpEnablesOnlyAfterAwakeExFinished()
        {
            // The assertions expect the initializer to exist after the first Make, and the
            // behaviour to be disabled in Yielding.
            var behaviour = Make<StagedBehaviour>("staged");
            Assert.NotNull(Initializer.Instance);
            Assert.False(behaviour.enabled);
            Assert.Equal(YieldState.Yielding, behaviour.State);

            // Three frames satisfy the two-frame wait but not the gate, so no enable has happened
            // yet.
            Frames(3);
            Assert.False(behaviour.enabled);
            Assert.Equal(0, behaviour.EnableExCount);

            // No frame runs between SetDone and the checks, so enabling, OnEnableEx and
            // OnServiceChanged all happen inside SetDone.
            behaviour.Gate.SetDone();
            Assert.True(behaviour.enabled);
            Assert.Equal(YieldState.Done, behaviour.State);
            Assert.Equal(1, behaviour.EnableExCount);
            Assert.Equal(1, behaviour.ServiceChangedCount);

            // The exception is caught by the framework; the Error state is visible straight after
            // Make, without a frame.
            var failing = Make<StagedBehaviour>("failing", null, ("ThrowInAwakeEx", true));
            Assert.Equal(YieldState.Error, failing.State);
            Assert.False(failing.enabled);
        }

        [Fact]
        public void LockedSetUpsStartAtTheLastUnlock()
        {
            // Created inactive so the test can see ActivateOnUnlock switch it on only when the
            // last lock is released.
            var queuedObject = new GameObject("queued");
            queuedObject.SetActive(false);
            StagedBehaviour behaviour;
            // Locks nest: the start queued under the inner lock waits through the inner dispose
            // and runs when the outer one is disposed.
            using (Initializer.Lock())
            {
                using (Initializer.Lock())
                {
                    behaviour = Make<StagedBehaviour>("locked");
                    Initializer.ActivateOnUnlock(queuedObject);
                }
                // A second start without the force flag leaves it queued.
                Initializer.StartInitialization(behaviour);
                Assert.False(behaviour.AwakeExRan);
                Assert.False(queuedObject.activeSelf);
            }
            // Disposing the last lock starts the queued AwakeEx and activates the queued object
            // before any frame runs.
            Assert.True(behaviour.AwakeExRan);
            Assert.True(queuedObject.activeSelf);
            Assert.False(Initializer.IsInitializing);
        }

        [Fact]
        public void CoroutinesRunNestedEnumerablesEngineYieldsAndIYields()
        {
            var host = new GameObject("host").AddComponent<CoroutineHost>();
            var steps = new List<string>();
            var gate = new Yield();
            IEnumerable Inner()
            {
                steps.Add("inner");
                yield return new WaitForSeconds(0.05f);
                steps.Add("after seconds");
            }
            IEnumerable Outer()
            {
                steps.Add("start");
                yield return Inner();
                yield return gate;
                steps.Add("after gate");
            }

            // Start runs Outer at once up to its first real wait; the nested enumerable is run in
            // place, so both "start" and "inner" are logged before any frame.
            var coroutine = CoroutineEx.Start(host, Outer());
            var changes = new List<YieldState>();
            // Subscribed after Start, so only later transitions are seen; exactly one, to Done, is
            // expected.
            coroutine.StateChanged += y => changes.Add(y.State);
            Assert.Equal(new[] { "start", "inner" }, steps);
            // Four frames are expected to cover the 0.05 second wait, after which Outer waits on
            // the unfinished gate.
            Frames(4);
            Assert.Equal("after seconds", steps.Last());
            Assert.Equal(YieldState.Yielding, coroutine.State);
            gate.SetDone();
            Assert.Equal("after gate", steps.Last());
            Assert.Equal(new[] { YieldState.Done }, changes);

            IEnumerable Forever()
            {
                while (true)
                {
                    steps.Add("tick");
                    yield return null;
                }
            }
            // Start logs one "tick" before the first yield; Stop ends the loop, so the frames add
            // none and the state is Done, not Error.
            var endless = CoroutineEx.Start(host, Forever());
            endless.Stop();
            Frames(2);
            Assert.Equal(YieldState.Done, endless.State);
            Assert.Single(steps, s => s == "tick");

            IEnumerable Throwing()
            {
                yield return null;
                throw new InvalidOperationException("boom");
            }
            // The throw on the second step is kept as the coroutine's Exception with state Error.
            var failing = CoroutineEx.Start(host, Throwing());
            Frames(1);
            Assert.Equal(YieldState.Error, failing.State);
            Assert.Equal("boom", failing.Exception.Message);
            // Waiting on a yield that already ended in Error goes on at once.
            IEnumerable AfterFailing()
            {
                yield return failing;
                steps.Add("after error");
            }
            // AfterFailing waits on a yield already in Error, so it runs to its end inside Start.
            Assert.Equal(YieldState.Done, CoroutineEx.Start(host, AfterFailing()).State);

            // A coroutine whose container behaviour is disabled stops at once.
            var container = Make<StagedBehaviour>("container");
            // The gate plus three frames finish the container's set-up, so it is enabled before
            // the coroutine is tied to it.
            container.Gate.SetDone();
            Frames(3);
            // The third argument ties the coroutine to container; the state is read without
            // advancing a frame.
            var contained = CoroutineEx.Start(host, Forever(), container);
            container.enabled = false;
            Assert.Equal(YieldState.Done, contained.State);
        }

        [Fact]
        public void WaitAllAndWaitAnyInstructions()
        {
            var a = new Yield();
            var b = new Yield();
            // One of two yields done keeps WaitAll in Yielding; it becomes Done only when the
            // second finishes.
            var all = new WaitAllYieldInstruction(a, b);
            a.SetDone();
            Assert.Equal(YieldState.Yielding, all.State);
            b.SetDone();
            Assert.Equal(YieldState.Done, all.State);

            var c = new Yield();
            var d = new Yield();
            // WaitAny completes with the first yield to finish and records it in First; c is never
            // set.
            var any = new WaitAnyYieldInstruction(c, d);
            d.SetDone();
            Assert.Equal(YieldState.Done, any.State);
            Assert.Same(d, any.First);
        }

        [Fact]
        public void ChangeQueueRunsByPriorityThenHierarchyThenDependencyDepth()
        {
            var order = new List<string>();
            DependencySynchronizer.Add(() => order.Add("p1"), 1, 0, 0);
            DependencySynchronizer.Add(() => order.Add("h2"), 0, 2, 0);
            DependencySynchronizer.Add(() => order.Add("h1d3"), 0, 1, 3);
            // Add returns a handle for Remove; removed before RunQueue, the entry never runs.
            var removed = DependencySynchronizer.Add(() => order.Add("removed"), 0, 0, 0);
            DependencySynchronizer.Add(() =>
            {
                order.Add("h1d1");
                // Added while the queue runs: runs in the same pass, after what ranks before it.
                DependencySynchronizer.Add(() => order.Add("nested"), 0, 0, 0);
            }, 0, 1, 1);
            DependencySynchronizer.Remove(removed);
            // Equal ranks run in the order they were added.
            foreach (var tie in new[] { "tie1", "tie2", "tie3" })
                DependencySynchronizer.Add(() => order.Add(tie), 0, 2, 0);

            // Traced with (priority, hierarchy, depth), the smaller value running first: h1d1
            // (0,1,1) runs first. The nested (0,0,0) entry, added during h1d1, outranks everything
            // left, so it runs next. Then come h1d3 (0,1,3) and h2 (0,2,0), followed by the ties
            // in the order they were added. p1 runs last because priority 1 ranks after every
            // entry at 0.
            DependencySynchronizer.RunQueue();

            Assert.Equal(new[] { "h1d1", "nested", "h1d3", "h2", "tie1", "tie2", "tie3", "p1" }, order);
        }

        [Fact]
        public void ServiceIsFoundByNameAndItsChangesReachTheUser()
        {
            // Two services exist, so the lookup has to choose by object name.
            var wanted = Make<ValueService>("wanted");
            Make<ValueService>("other");
            var user = Make<ServiceUser>("user", null, ("serviceName", "wanted"));
            Assert.Same(wanted, user.Service);
            Assert.False(user.enabled);

            // Three frames cover the service's two-frame set-up; the user, waiting on it, finishes
            // right after with one initial true change.
            Frames(3);
            Assert.True(wanted.enabled);
            Assert.True(user.enabled);
            Assert.Equal(new[] { true }, user.ServiceChanges);

            // Two SetChanged calls in one frame are merged into one change, delivered on the next
            // frame rather than at once.
            wanted.SetChanged();
            wanted.SetChanged();
            Assert.Single(user.ServiceChanges);
            Frames(1);
            Assert.Equal(new[] { true, true }, user.ServiceChanges);

            // Without a name the nearest one in the hierarchy is taken.
            var parent = Make<ValueService>("parent");
            var child = Make<ServiceUser>("child", parent.transform);
            Assert.Same(parent, child.Service);

            // A name that matches nothing fails the set-up: the user stays disabled, in Error, without service changes.
            var orphan = Make<ServiceUser>("orphan", null, ("serviceName", "nothing"));
            Frames(3);
            Assert.False(orphan.enabled);
            Assert.Equal(YieldState.Error, orphan.State);
            Assert.Empty(orphan.ServiceChanges);
        }

        [Fact]
        public void SingletonSystemRegistersInitializesAndLeavesOnDestroy()
        {
            // Registration and initialization happen inside Make, with no frame run.
            var system = Make<TestSystem>("system");
            Assert.Contains(system, SingletonSystemRegistry.SingletonSystems);
            Assert.Equal(SystemState.Initialized, system.State);
            Assert.True(TestSystem.DoesSingletonInstanceExist(false));

            // Engine Destroy takes effect at the end of a frame, so frames are run before the
            // system is expected to leave the registry.
            UnityEngine.Object.Destroy(system.gameObject);
            Frames(2);
            Assert.Equal(SystemState.NotInitialized, system.State);
            Assert.DoesNotContain(system, SingletonSystemRegistry.SingletonSystems);
            Assert.False(TestSystem.DoesSingletonInstanceExist(false));
        }

        [Fact]
        public void BindingsDeriveAndPassOnTheirData()
        {
            var root = Make<RootBinding<int>>("number");
            var text = Make<IntToTextBinding>("text", null, ("SourceName", "number"));
            var target = Make<RootBinding<int>>("target");
            var service = Make<ValueService>("service");
            var fromService = Make<ValueBinding>("fromService", null, ("SourceName", "service"));
            // Built inactive so the Button and IntButton's fields are in place before IntButton
            // wakes.
            var button = new GameObject("button");
            button.SetActive(false);
            button.AddComponent<Button>();
            SceneBuilder.Add<IntButton>(button, ("SourceName", "number"), ("Source2Name", "target"), ("unsetBySelf", true));
            button.SetActive(true);
            Frames(3);

            var wasBound = new List<bool>();
            // The single false recorded for the first set matches IsBound having been false before
            // it.
            root.OnDataChanged += wasBound.Add;
            Assert.False(root.IsBound);
            // The root updates at once; the derived text binding follows only on the next frame.
            root.SetImmediate(5);
            Assert.True(root.IsBound);
            Assert.Equal(5, root.Data);
            Assert.Equal(new[] { false }, wasBound);
            Frames(1);
            Assert.Equal("n5", text.Data);

            service.Value = 3;
            // Setting Value alone is not noticed; SetChanged makes the service binding read 3 on
            // the next frame.
            service.SetChanged();
            Frames(1);
            Assert.Equal(3, fromService.Data);

            button.GetComponent<Button>().onClick.Invoke();
            Assert.Equal(5, target.Data);
            // Clicked again with the same data bound on both sides, it unsets the target.
            button.GetComponent<Button>().onClick.Invoke();
            Assert.False(target.IsBound);
        }

        [Fact]
        public void TheStartSceneBringsUpTheFramework()
        {
            // Five frames let the initializer and the essentials config finish their set-up after
            // the scene loads.
            Program.BuildStartScene().Load();
            Frames(5);
            Assert.NotNull(Initializer.Instance);
            var config = UnityEngine.Object.FindObjectOfType<Config_Essentials>();
            Assert.Equal(YieldState.Done, config.State);
            Assert.Equal("[Essentials]", config.name);
        }
    }
}
