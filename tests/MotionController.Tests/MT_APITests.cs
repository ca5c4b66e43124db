/*
 * Checks the motion API's position, velocity, home and halt behaviour, and its steps-to-mm
 * conversion. The helpers turn the API's ref-parameter getters into return values. WaitUntil polls
 * these getters because moves finish some time after the setter returns. Position is compared only
 * once the run status is off and the velocity has reached zero, since the run flag can clear while
 * the axis is still slowing.
 */
using System;
using System.Diagnostics;
using System.Threading;
using Xunit;

namespace MotionController.Tests
{
    /// <summary>
    /// MT_API keeps static state, so all of its tests stay in this one class, which xunit runs one
    /// test at a time. Each test starts with MT_Init and ends with MT_DeInit.
    /// </summary>
    public class MT_APITests : IDisposable
    {
        /// <summary>
        /// xunit builds a new instance for every Fact, so this reset happens before each test.
        /// </summary>
        public MT_APITests()
        {
            MT_API.MT_Init();
        }

        public void Dispose()
        {
            MT_API.MT_DeInit();
        }

        /// <summary>
        /// Polls the condition until it holds or ten seconds have passed.
        /// </summary>
        private static bool WaitUntil(Func<bool> condition)
        {
            // Elapsed time is measured with a stopwatch instead of counting sleeps, so the time
            // spent evaluating the condition also counts toward the ten seconds.
            Stopwatch watch = Stopwatch.StartNew();
            while (!condition())
            {
                if (watch.ElapsedMilliseconds > 10000)
                {
                    // A false return lets the caller's Assert.True report the timeout instead of
                    // the test hanging.
                    return false;
                }
                Thread.Sleep(5);
            }
            return true;
        }

        private static int Run(ushort axis)
        {
            // The getter's return code is ignored, so if it writes nothing, 0 is returned.
            int run = 0;
            MT_API.MT_Get_Axis_Status_Run(axis, ref run);
            return run;
        }

        private static int Position(ushort axis)
        {
            int position = 0;
            MT_API.MT_Get_Axis_Software_P_Now(axis, ref position);
            return position;
        }

        private static int Velocity(ushort axis)
        {
            int velocity = 0;
            MT_API.MT_Get_Axis_V_Now(axis, ref velocity);
            return velocity;
        }

        [Fact]
        public void PositionMoveStopsOnTheTargetAndRelativeMovesOnFromIt()
        {
            MT_API.MT_Set_Axis_Mode_Position(0);
            MT_API.MT_Set_Axis_Position_V_Max(0, 5000);
            MT_API.MT_Set_Axis_Position_P_Target_Abs(0, 1000);
            Assert.True(WaitUntil(() => Run(0) == MT_API.RUN_OFF && Velocity(0) == 0));
            Assert.Equal(1000, Position(0));

            // The relative move starts from the 1000 reached above, so the expected result is 1000
            // − 400 = 600.
            MT_API.MT_Set_Axis_Position_P_Target_Rel(0, -400);
            Assert.True(WaitUntil(() => Run(0) == MT_API.RUN_OFF && Velocity(0) == 0));
            Assert.Equal(600, Position(0));
        }

        [Fact]
        public void VelocityMoveFromRestGoesTheWayOfTheTarget()
        {
            MT_API.MT_Set_Axis_Mode_Velocity(1);
            MT_API.MT_Set_Axis_Velocity_V_Target_Abs(1, -1000);
            // The test waits for any movement before checking the sign, so a slow start is not
            // read as the wrong direction.
            Assert.True(WaitUntil(() => Position(1) != 0));
            Assert.True(Position(1) < 0);
            Assert.True(WaitUntil(() => Velocity(1) == -1000));

            int run = 0, dir = 0, neg = 0, pos = 0, zero = 0, mode = 0;
            MT_API.MT_Get_Axis_Status2(1, ref run, ref dir, ref neg, ref pos, ref zero, ref mode);
            Assert.Equal(MT_API.RUN_ON, run);
            Assert.Equal(MT_API.DIR_NEG, dir);
            // Mode 1 is what the status reports for an axis in velocity mode.
            Assert.Equal(1, mode);

            MT_API.MT_Set_Axis_Velocity_Stop(1);
            // The run flag is already off right after the stop call, while the velocity is only
            // waited down to zero on the next line.
            Assert.Equal(MT_API.RUN_OFF, Run(1));
            Assert.True(WaitUntil(() => Velocity(1) == 0));
            int held = Position(1);
            // A 300 ms pause with the position unchanged shows that the stopped axis holds its
            // place.
            Thread.Sleep(300);
            Assert.Equal(held, Position(1));

            // A zero target turns the run flag back on but does not move the axis, as the two
            // assertions below show.
            MT_API.MT_Set_Axis_Velocity_V_Target_Abs(1, 0);
            Thread.Sleep(300);
            Assert.Equal(MT_API.RUN_ON, Run(1));
            Assert.Equal(held, Position(1));
        }

        [Fact]
        public void HomeReturnsTheAxisToZero()
        {
            // The position is preset to 1500 so the home move has distance to cover before it ends
            // at 0.
            MT_API.MT_Set_Axis_Software_P_Now(2, 1500);
            MT_API.MT_Set_Axis_Mode_Home_Home_Zero(2);
            MT_API.MT_Set_Axis_Home_V(2, 5000);
            Assert.True(WaitUntil(() => Run(2) == MT_API.RUN_OFF && Velocity(2) == 0));
            Assert.Equal(0, Position(2));
        }

        [Fact]
        public void HaltAllStopsEveryRunningAxis()
        {
            MT_API.MT_Set_Axis_Mode_Velocity(0);
            // Axes 0 and 7 are driven in opposite directions, so one halt call has to stop both
            // signs of motion.
            MT_API.MT_Set_Axis_Mode_Velocity(7);
            MT_API.MT_Set_Axis_Velocity_V_Target_Abs(0, 2000);
            MT_API.MT_Set_Axis_Velocity_V_Target_Abs(7, -2000);
            Assert.True(WaitUntil(() => Velocity(0) != 0 && Velocity(7) != 0));

            MT_API.MT_Set_Axis_Halt_All();
            Assert.Equal(MT_API.RUN_OFF, Run(0));
            Assert.Equal(MT_API.RUN_OFF, Run(7));
            Assert.True(WaitUntil(() => Velocity(0) == 0 && Velocity(7) == 0));
        }

        [Fact]
        public void StepConversionRoundTrips()
        {
            Assert.Equal(6400, MT_API.MT_Help_Step_Line_Real_To_Steps(1.8, 16, 5, 1, 10));
            // The third argument asks for agreement to 9 decimal places, so the round trip must
            // return 10 mm almost exactly.
            Assert.Equal(10, MT_API.MT_Help_Step_Line_Steps_To_Real(1.8, 16, 5, 1, 6400), 9);
        }
    }
}
