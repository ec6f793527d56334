/*
 * Unit tests for the math helpers: checksums, hashing, half floats, weighted random picks,
 * statistics, number, vector, quaternion and matrix helpers. They run on plain values without an
 * engine host. SequenceRandom feeds fixed draws so weighted picks are exact, and the Near helpers
 * compare vectors within 1e-5. The one test that changes the current culture restores it in a
 * finally block.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using UnityEngine;
using Xunit;
using ZALVETIA.Essentials.Math;

namespace Game.Tests
{
    public class MathTests
    {
        // Hands out the given values as NextDouble results, so weighted picks can be checked exactly.
        private class SequenceRandom : System.Random
        {
            /// <summary>
            /// Dequeue throws once the queue is empty, so a test that draws more often than it
            /// planned fails at once.
            /// </summary>
            private readonly Queue<double> values;
            public SequenceRandom(params double[] values) => this.values = new Queue<double>(values);
            public override double NextDouble() => values.Dequeue();
        }

        /// <summary>
        /// Compares by Euclidean distance, so the error may be spread over both axes.
        /// </summary>
        private static void Near(Vector2 expected, Vector2 actual) =>
            Assert.True(Vector2.Distance(expected, actual) < 1e-5f, $"expected {expected}, got {actual}");

        /// <summary>
        /// Compares each axis on its own and prints three decimals, so a sign flip of one component
        /// is easy to read.
        /// </summary>
        private static void Near(Vector3 expected, Vector3 actual) =>
            Assert.True(Math.Abs(expected.x - actual.x) < 1e-5f && Math.Abs(expected.y - actual.y) < 1e-5f
                        && Math.Abs(expected.z - actual.z) < 1e-5f, $"expected {expected.ToString("F3")}, got {actual.ToString("F3")}");

        [Fact]
        public void Adler32MatchesTheStandardChecksumAndContinuesAcrossChunks()
        {
            Assert.Equal(0x11E60398u, Adler32.ComputeChecksum(Encoding.ASCII.GetBytes("Wikipedia")));
            Assert.Equal(0x11E60398u, Adler32.ComputeChecksum("Wikipedia"));

            // 10,000 bytes run over several blocks of the inner loop (zlib gives 0xB623EB2B).
            var bytes = Enumerable.Repeat((byte)0xFF, 10000).ToArray();
            uint whole = Adler32.ComputeChecksum(bytes);
            Assert.Equal(0xB623EB2Bu, whole);
            // Passing the checksum of the first 4321 bytes as the start value for the other 5679
            // must give the checksum of all 10,000.
            uint first = Adler32.ComputeChecksum(bytes.Take(4321).ToArray());
            Assert.Equal(whole, Adler32.ComputeChecksum(bytes.Skip(4321).ToArray(), first));
            // The string overload keeps only the low byte of each char.
            Assert.Equal(Adler32.ComputeChecksum("A"), Adler32.ComputeChecksum("\u0141"));
        }

        [Fact]
        public void FastHashGivesFixedValues()
        {
            // FNV-1a over the bytes, then the final shift mix; an empty input still mixes the seed.
            Assert.Equal(-1494218850, FastHash.ComputeHash());
            // Fixed values: any change to the byte order, the seed or the final mix changes them.
            Assert.Equal(-1564936584, FastHash.ComputeHash(1, 2, 3));
        }

        [Fact]
        public void Float16RoundTripRoundsToHalfPrecision()
        {
            // Goes through the half type and back, so each result is the nearest value a half can
            // hold.
            float RoundTrip(float f) => (Float16)f;

            // Worked number: 1/3 lies in [0.25, 0.5), and 0.3333 × 4 = 1.3333 = 1 + 341.33/1024.
            // The mantissa rounds to 341, giving 1365/4096 = 0.333251953125.
            Assert.Equal(-0.333251953125f, RoundTrip(-1f / 3f));      // nearest half to -1/3
            Assert.Equal(65504f, RoundTrip(65530f));                  // just past the largest half: clamped
            Assert.Equal(float.PositiveInfinity, RoundTrip(1e6f));
            Assert.True(float.IsNaN(RoundTrip(float.NaN)));
            // Three units of the smallest half subnormal, 2^-24, are held exactly.
            Assert.Equal(3 * MathF.Pow(2, -24), RoundTrip(3 * MathF.Pow(2, -24))); // subnormal half
            // 1e-9 is below half of 2^-24, so it rounds to zero.
            Assert.Equal(0f, RoundTrip(1e-9f));
            Assert.Equal(2.5f, (float)new Float16(2.5));
        }

        [Fact]
        public void ProbabilityListPicksByCumulativeWeight()
        {
            // Weights 1, 0 and 3 sum to 4.
            var list = new ProbabilityList<string>(3);
            list.Add("a", 1);
            list.Add("off", 0);
            list.Add("b", 3);

            // Cumulative shares: a up to 0.25, b up to 1; a zero weight is never picked.
            var random = new SequenceRandom(0.25, 0.26, 0.9, 0.9, 0.1);
            Assert.Equal("a", list.GetRandomElement(random));
            Assert.Equal("b", list.GetRandomElement(random));
            // With repeats allowed, 0.9, 0.9 and 0.1 give b, b and a.
            Assert.Equal(new[] { "b", "b", "a" }, list.GetRandomElements(random, 3, false));

            // Without repeats a picked item leaves the draw: after b, a holds all the weight.
            random = new SequenceRandom(0.9, 0.9, 0.9, 0.3, 0.5);
            Assert.Equal(new[] { "b", "a" }, list.GetRandomElements(random, 2));
            // Every weight is back for the next call; the zero-weight item is never drawn, so the third slot stays empty.
            Assert.Equal(new[] { "b", "a", null }, list.GetRandomElements(random, 3));
            // Asking for more elements than the list holds gives null rather than a short array.
            Assert.Null(list.GetRandomElements(random, 4));
            // An element the caller disabled stays out after a draw without repeats.
            list[0].Disable();
            Assert.Equal(new[] { "b" }, list.GetRandomElements(new SequenceRandom(0.1), 1));
            Assert.Equal("b", list.GetRandomElement(new SequenceRandom(0.1)));
            list[0].Enable();

            // After b is removed, only a's weight of 1 is left, so the sum is 1 and any draw picks
            // a.
            Assert.True(list.Remove(d => d.data == "b"));
            Assert.Equal("a", list.GetRandomElement(new SequenceRandom(0.9)));
            Assert.Equal(1.0, list.probabilityValueSum);
        }

        [Fact]
        public void RandomHelperRangeStaysWithinBounds()
        {
            // Besides checking the bounds, a spread above 0.3 out of a width of 0.4 shows most of
            // the range is reached.
            var values = Enumerable.Range(0, 1000).Select(_ => RandomHelper.Range(1.3f, 1.7f)).ToList();
            Assert.All(values, v => Assert.InRange(v, 1.3f, 1.7f));
            Assert.True(values.Max() - values.Min() > 0.3f);
        }

        [Fact]
        public void StatisticsCountsAndBinomial()
        {
            Assert.Equal(120, Statistics.Factorial(5));
            Assert.Equal(1, Statistics.Factorial(0));
            Assert.Equal(10, Statistics.Combination(5, 2));
            Assert.Equal(1, Statistics.Combination(1, 0));
            // C(3,1) × 0.5 × 0.5² = 3/8 = 0.375.
            Assert.Equal(0.375, Statistics.BinomialProbability(3, 1, 0.5), 12);
        }

        [Fact]
        public void NumberHelperWrapsRoundsAndSigns()
        {
            // The index wraps from both ends: -1 + 5 = 4 and 7 - 5 = 2.
            Assert.Equal(4, NumberHelper.WrapIndex(-1, 5));
            Assert.Equal(2, NumberHelper.WrapIndex(7, 5));
            // The result takes the divisor's sign: -1.5 gives 2.5 and -7 gives 3, where C#'s %
            // would give -1.5 and -2.
            Assert.Equal(2.5f, (-1.5f).SignedFMod(4f));
            Assert.Equal(3, (-7).SignedIMod(5));

            // Rounds to multiples of 2: 7.3 / 2 = 3.65 rounds to 4, giving 8. 6.1 goes up to 8 and
            // 7.9 goes down to 6.
            Assert.Equal(8f, NumberHelper.Round(7.3f, 2f));
            Assert.Equal(8f, NumberHelper.Ceil(6.1f, 2f));
            Assert.Equal(6f, NumberHelper.Floor(7.9f, 2f));

            // The lower bound counts as inside.
            Assert.True(2f.IsInsideRange(2f, 3f));
            Assert.False(4.IsInsideRange(1, 3));
            Assert.True((-3).IsOdd());
            // Unlike Mathf.Sign, zero gives zero.
            Assert.Equal(0f, NumberHelper.ZeroSign(0f));
            Assert.Equal(-1, NumberHelper.ZeroSign(-4));
            Assert.Equal(1.0, NumberHelper.Clamp(7.0, -1.0, 1.0));
            // Text that does not parse falls back to the given default.
            Assert.Equal(5f, NumberHelper.Parse("not a number", 5f));
            Assert.Equal(7f, NumberHelper.Parse("7", 5f));
        }

        [Fact]
        public void Vector2HelperRotatesAndMeasuresAngles()
        {
            // Positive angles turn counter-clockwise in degrees.
            Near(new Vector2(0, 1), new Vector2(1, 0).Rotate(90));
            // Rotating about a pivot goes through the engine's quaternion, counter-clockwise as well.
            Near(new Vector2(1, 2), new Vector2(2, 1).RotateAroundPivot(new Vector2(1, 1), 90));
            // The angle is measured in degrees from the positive x axis.
            Assert.Equal(135f, new Vector2(-1, 1).Angle(), 4);
            Near(new Vector2(-1, 0), Vector2Helper.FromAngle(180));
            // Only the direction of the second vector counts: its length of 2 does not scale the
            // result.
            Near(new Vector2(3, 0), new Vector2(3, 5).Project(new Vector2(2, 0)));
        }

        [Fact]
        public void Vector2HelperIntersectsLineSegments()
        {
            // The square's two diagonals and its sides.
            Vector2 p00 = new Vector2(0, 0), p22 = new Vector2(2, 2), p02 = new Vector2(0, 2), p20 = new Vector2(2, 0);

            // The diagonals cross at their shared midpoint.
            Assert.True(Vector2Helper.LineSegmentsIntersection(p00, p22, p02, p20, out var hit));
            Assert.Equal(new Vector2(1, 1), hit);
            Assert.True(Vector2Helper.LineSegmentsIntersection(p00, p02, p02, p22, out hit));   // shared end point
            Assert.Equal(p02, hit);
            // This segment ends before it reaches the other diagonal.
            Assert.False(Vector2Helper.LineSegmentsIntersection(p00, new Vector2(0.5f, 0.5f), p02, p20, out _));
            Assert.False(Vector2Helper.LineSegmentsIntersection(p00, p20, p02, p22, out _));   // parallel

            // The faster check gives only yes or no; swapping the two segments must not change the
            // answer.
            Assert.True(Vector2Helper.FasterLineSegmentIntersection(p00, p22, p02, p20));
            Assert.True(Vector2Helper.FasterLineSegmentIntersection(p02, p20, p00, p22));
            Assert.False(Vector2Helper.FasterLineSegmentIntersection(p00, new Vector2(0.5f, 0.5f), p02, p20));
            // The second segment stops at (0.5, 1.5), short of the first diagonal.
            Assert.False(Vector2Helper.FasterLineSegmentIntersection(p00, p22, p02, new Vector2(0.5f, 1.5f)));
            Assert.False(Vector2Helper.FasterLineSegmentIntersection(p00, p20, p02, p22));
        }

        [Fact]
        public void Vector2HelperFindsPointsInPolygonsAndNearSegments()
        {
            var square = new List<Vector2> { new Vector2(0, 0), new Vector2(2, 0), new Vector2(2, 2), new Vector2(0, 2) };
            Assert.True(square.IsPointInPolygon(new Vector2(1, 1)));
            Assert.False(square.IsPointInPolygon(new Vector2(10, 10)));
            Assert.False(square.IsPointInPolygon(new Vector2(2.1f, 1)));   // just outside an edge

            // Each case is a 3-4-5 triangle or a plain vertical drop, so the distances are exact.
            Vector2 start = new Vector2(0, 0), end = new Vector2(4, 0);
            // Above the segment, before its start, past its end.
            var cases = new[]
            {
                (position: new Vector2(1, 3), closest: new Vector2(1, 0), distance: 3f),
                (position: new Vector2(-3, 4), closest: start, distance: 5f),
                (position: new Vector2(7, 4), closest: end, distance: 5f),
            };
            foreach (var c in cases)
            {
                Assert.Equal(c.distance, Vector2Helper.DistanceFromLineSegment(start, end, c.position), 5);
                Near(c.closest, Vector2Helper.ClosestPointOnLineSegment(start, end, c.position));
                var both = Vector2Helper.ClosestPointOnAndDistanceToLineSegment(start, end, c.position);
                Near(c.closest, both.closestPointOnLine);
                Assert.Equal(c.distance, both.distance, 5);
            }
            // A segment of zero length measures to its point.
            Assert.Equal(5f, Vector2Helper.DistanceFromLineSegment(start, start, new Vector2(3, 4)), 5);
            Near(start, Vector2Helper.ClosestPointOnLineSegment(start, start, new Vector2(3, 4)));
            Assert.Equal(5f, Vector2Helper.ClosestPointOnAndDistanceToLineSegment(start, start, new Vector2(3, 4)).distance, 5);
        }

        [Fact]
        public void Vector3HelperParsesG17TextInAnyCulture()
        {
            // The current culture is shared state, so it is saved and restored to keep other tests
            // unaffected.
            var culture = CultureInfo.CurrentCulture;
            try
            {
                // German writes a comma for the decimal point, so text written and read by culture
                // would not round-trip. G17 keeps enough digits to restore each float exactly.
                CultureInfo.CurrentCulture = new CultureInfo("de-DE");
                var v = new Vector3(0.1f, -2.5f, 1e7f);
                Assert.Equal(v, v.ToStringG17().ToVector3());
                // Text with only two components gives the zero vector.
                Assert.Equal(Vector3.zero, "(1,2)".ToVector3());
            }
            finally
            {
                CultureInfo.CurrentCulture = culture;
            }
        }

        [Fact]
        public void Vector3HelperRotatesLeftHandedAndRounds()
        {
            // The engine's axes: a positive turn about z takes x to y, about y takes z to x, about x takes y to z.
            Near(new Vector3(0, 1, 0), new Vector3(1, 0, 0).RotateAroundZ(90));
            Near(new Vector3(1, 0, 0), new Vector3(0, 0, 1).RotateAroundY(90));
            Near(new Vector3(0, 0, 1), new Vector3(0, 1, 0).RotateAroundX(90));

            // Halves round to the even integer: 2.5 → 2, 3.5 → 4, -2.5 → -2.
            Assert.Equal(new Vector3Int(2, 4, -2), new Vector3(2.5f, 3.5f, -2.5f).RoundToInt());
            // Returns the magnitude 5, not the signed -5.
            Assert.Equal(5f, Vector3Helper.GetMaximumAbsoluteComponent(new Vector3(-5, 2, 3)));
            // Rounds to multiples of 0.5: 1.4 → 1.5, 2.1 → 2 and -0.1 → 0.
            Near(new Vector3(1.5f, 2f, 0f), new Vector3(1.4f, 2.1f, -0.1f).Round(0.5f));
            // Projecting onto the opposite direction still gives the component along that axis.
            Near(new Vector3(0, 0, 3), new Vector3(1, 2, 3).Project(new Vector3(0, 0, -2)));
        }

        [Fact]
        public void QuaternionHelperFindsTheRotationBetweenTwo()
        {
            Quaternion from = Quaternion.Euler(new Vector3(10, 20, 30));
            Quaternion to = Quaternion.Euler(new Vector3(-40, 5, 60));
            // The result is the rotation that, applied after from, reaches to.
            Quaternion delta = from.FromToRotation(to);

            Assert.True((delta * from).Approximates(to));
            Near(to * new Vector3(1, 2, 3), delta * (from * new Vector3(1, 2, 3)));
            // Components are compared, so q and -q differ although they rotate alike.
            Assert.False(to.Approximates(new Quaternion(-to.x, -to.y, -to.z, -to.w)));
        }

        [Fact]
        public void MatrixHelperAddsAndScalesEveryElement()
        {
            // Elements are set and read by name, mRC, so a swapped row and column shows up.
            static System.Reflection.FieldInfo Field(int r, int c) => typeof(Matrix4x4).GetField($"m{r}{c}");
            static Matrix4x4 Make(Func<int, int, float> value)
            {
                // The matrix is boxed so that SetValue changes the one shared copy, and the
                // unboxing cast returns the filled matrix.
                object m = new Matrix4x4();
                for (int r = 0; r < 4; r++)
                    for (int c = 0; c < 4; c++)
                        Field(r, c).SetValue(m, value(r, c));
                return (Matrix4x4)m;
            }

            // Element (r, c) of the sum is 10r + c + 100c = 10r + 101c. The offsets per row and
            // per column differ, so a transposed result would fail.
            Matrix4x4 sum = MatrixHelper.AddMatrix(Make((r, c) => 10 * r + c), Make((r, c) => 100 * c));
            Matrix4x4 scaled = MatrixHelper.MulitplyWithScalar(Make((r, c) => 10 * r + c), -2f);
            for (int r = 0; r < 4; r++)
                for (int c = 0; c < 4; c++)
                {
                    Assert.Equal(10f * r + 101f * c, (float)Field(r, c).GetValue(sum));
                    Assert.Equal(-2f * (10 * r + c), (float)Field(r, c).GetValue(scaled));
                }
        }
    }
}
