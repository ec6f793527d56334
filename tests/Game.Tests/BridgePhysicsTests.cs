/*
 * Drives BridgePhysicsSolver on a minimal bridge. MakeBridge asks Init for a state of three joints
 * and two links, then fills in the positions, masses, static flags and links, so Init must come
 * before those writes. The first test steps that state in place with each integration algorithm
 * and checks that gravity sags only the free middle joint. The second pulls the middle joint away
 * so both links break, then checks that Dispose releases the state's arrays, tolerates a second
 * call and still allows a new Init.
 */
using Unity.Collections;
using Unity.Mathematics;
using Xunit;
using ZALVETIA.BridgePhysics;

namespace Game.Tests
{
    public class BridgePhysicsTests
    {
        // Two static end joints and a free joint between them, hanging on two links.
        private static BridgeState MakeBridge(BridgePhysicsSolver solver, BridgePhysicsSolver.ODESolverAlgorithm algorithm, float breakForce)
        {
            var linkTypes = new NativeArray<BridgeLinkParameters>(1, Allocator.Persistent);
            linkTypes[0] = new BridgeLinkParameters
            {
                massPerLength = 1f,
                breakForceStretching = breakForce,
                breakForceCompressing = breakForce,
                forceLinearStretching = 1000f,
                forceLinearCompressing = 1000f,
                minimumLengthForSpringForce = 0.5f,
            };
            var parameters = new BridgePhysicsParameters
            {
                gravity = new float2(0f, -10f),
                linkTypes = linkTypes,
                dragMaxVelocity = 10f,
                dragVelocityPower = 1f,
                forceIncreasePower = 1f,
                maximumAcceleration = 1000f,
            };
            var state = solver.Init(parameters, 3, 2, algorithm);
            for (int i = 0; i < 3; i++)
            {
                // Joints sit at x = 0, 1, 2 on y = 0, so each link starts exactly at its original
                // length 1 and at first only gravity moves the middle joint.
                state.jointPosAndVel.position[i] = new float2(i, 0f);
                state.jointMasses[i] = 1f;
                // i != 1 makes joints 0 and 2 the fixed ends and leaves joint 1 free.
                state.jointProperties[i] = new BridgeJointProperties { isStatic = i != 1 };
            }
            state.links[0] = new BridgeLink { originalLength = 1f, jointFrom = 0, jointTo = 1 };
            state.links[1] = new BridgeLink { originalLength = 1f, jointFrom = 1, jointTo = 2 };
            return state;
        }

        [Theory]
        [InlineData(BridgePhysicsSolver.ODESolverAlgorithm.SemiExplicitEuler)]
        [InlineData(BridgePhysicsSolver.ODESolverAlgorithm.Midpoint)]
        public void FreeJointSagsWhileStaticEndsStay(BridgePhysicsSolver.ODESolverAlgorithm algorithm)
        {
            using var solver = new BridgePhysicsSolver();
            var state = MakeBridge(solver, algorithm, 1e6f);

            // 50 calls of 0.02 each cover one simulated second.
            for (int frame = 0; frame < 50; frame++)
                solver.SolveAllInPlace(state, 0.02f, 4);

            var middle = state.jointPosAndVel.position[1];
            Assert.True(middle.y < -0.01f, $"middle joint at {middle}");
            Assert.True(middle.y > -1f, "the links hold the joint up");
            Assert.Equal(new float2(0f, 0f), state.jointPosAndVel.position[0]);
            Assert.Equal(new float2(2f, 0f), state.jointPosAndVel.position[2]);
            Assert.False(state.linkBroken[0] || state.linkBroken[1]);
            // The static ends carry the bridge: the links pull them towards the middle joint.
            Assert.True(state.jointForces[0].x > 0f && state.jointForces[2].x < 0f);
            // With the middle joint at (1, y), each link is sqrt(1 + y²) long, which is more than
            // 1 once the joint has sagged.
            Assert.True(state.GetLinkLength(0) > 1f);
        }

        [Fact]
        public void OverstretchedLinkBreaksAndDisposeFreesTheArrays()
        {
            var solver = new BridgePhysicsSolver();
            var state = MakeBridge(solver, BridgePhysicsSolver.ODESolverAlgorithm.SemiExplicitEuler, 10f);
            // Pull the free joint far out of place: both links are stretched past their break force.
            state.jointPosAndVel.position[1] = new float2(1f, -3f);

            solver.SolveAllInPlace(state, 0.02f);

            Assert.True(state.linkBroken[0]);
            Assert.True(state.linkBroken[1]);
            Assert.True(state.linkBreakFactor[0] > 1f);

            // After the solver's Dispose the state's arrays report IsCreated false, so the solver
            // owns what Init allocated.
            solver.Dispose();
            Assert.False(state.jointMasses.IsCreated);
            Assert.False(state.links.IsCreated);
            // A second Dispose and a new Init after it free nothing twice.
            solver.Dispose();
            Assert.True(MakeBridge(solver, BridgePhysicsSolver.ODESolverAlgorithm.Midpoint, 10f).links.IsCreated);
            solver.Dispose();
        }
    }
}
