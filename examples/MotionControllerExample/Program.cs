/*
 * Runs the motion controller API from a console, in order: opens the USB link, converts 10 mm to
 * steps, drives axis 0 to that position, runs axis 1 in velocity mode and stops it, homes axis 0,
 * halts every axis, round-trips a ManualTestData value through a Memento, then closes the link.
 * Position and home moves are followed through PrintUntilStopped, which polls the run status. The
 * velocity run is sampled by a fixed loop instead. Main and the helper share the four drive
 * constants, so both conversion directions describe the same mechanics.
 */
using System;
using System.Threading;
using Genesis.Mementos;
using MotionController;

namespace MotionControllerExample
{
    /// <summary>
    /// Drives the simulated controller the way a user of MT_API would, printing each result.
    /// </summary>
    public static class Program
    {
        /// <summary>
        /// These four values feed both the mm-to-steps and the steps-to-mm conversion, so changing
        /// one changes how every printed mm value relates to steps.
        /// </summary>
        private const double STEP_ANGLE = 1.8;
        private const int DIV = 16;
        private const double PITCH = 5;
        private const double LINE_RATIO = 1;

        public static void Main()
        {
            Console.WriteLine("MT_Init: " + MT_API.MT_Init());
            Console.WriteLine("MT_Open_USB: " + MT_API.MT_Open_USB());
            Console.WriteLine("MT_Check: " + MT_API.MT_Check());

            // The tests assert that these constants give 6400 steps for 10 mm. That fits 360/1.8 =
            // 200 full steps × 16 = 3200 steps per turn over a 5 mm pitch, which is 640 steps per
            // mm.
            int target = MT_API.MT_Help_Step_Line_Real_To_Steps(STEP_ANGLE, DIV, PITCH, LINE_RATIO, 10);
            Console.WriteLine("10 mm = " + target + " steps");

            Console.WriteLine("Axis 0, position mode, to " + target + " steps:");
            // The mode is set before the speed limit and the target, the same order the tests use.
            MT_API.MT_Set_Axis_Mode_Position(0);
            MT_API.MT_Set_Axis_Position_V_Max(0, 5000);
            MT_API.MT_Set_Axis_Position_P_Target_Abs(0, target);
            PrintUntilStopped(0);

            Console.WriteLine("Axis 1, velocity mode, -2000 steps/s for a second:");
            MT_API.MT_Set_Axis_Mode_Velocity(1);
            MT_API.MT_Set_Axis_Velocity_V_Target_Abs(1, -2000);
            int velocity = 0;
            int position = 0;
            // Ten samples taken 100 ms apart give about one second of motion before the stop call.
            for (int i = 0; i < 10; i++)
            {
                Thread.Sleep(100);
                MT_API.MT_Get_Axis_V_Now(1, ref velocity);
                MT_API.MT_Get_Axis_Software_P_Now(1, ref position);
                Console.WriteLine("  velocity " + velocity + ", position " + position);
            }
            Console.WriteLine("MT_Set_Axis_Velocity_Stop: " + MT_API.MT_Set_Axis_Velocity_Stop(1));

            Console.WriteLine("Axis 0, home:");
            MT_API.MT_Set_Axis_Mode_Home_Home_Zero(0);
            MT_API.MT_Set_Axis_Home_V(0, 5000);
            PrintUntilStopped(0);

            // Halting every axis here leaves nothing running when the link is closed below.
            Console.WriteLine("MT_Set_Axis_Halt_All: " + MT_API.MT_Set_Axis_Halt_All());

            ManualTestData settings = new ManualTestData();
            settings.MovePointX = 12.5;
            Memento memento = new Memento();
            settings.SaveState(memento);
            // The value is loaded into a fresh instance, so the printed value can only have come
            // through the memento.
            ManualTestData restored = new ManualTestData();
            restored.LoadState(memento);
            Console.WriteLine("ManualTestData MovePointX saved 12.5, loaded " + restored.MovePointX);

            Console.WriteLine("MT_Close_USB: " + MT_API.MT_Close_USB());
            Console.WriteLine("MT_DeInit: " + MT_API.MT_DeInit());
        }

        /// <summary>
        /// Prints the axis position in steps and mm about every 100 ms until the axis stops.
        /// </summary>
        private static void PrintUntilStopped(ushort axis)
        {
            // Starting at RUN_ON makes the loop run at least once, with the first poll taken after
            // a 100 ms sleep.
            int run = MT_API.RUN_ON;
            int position = 0;
            while (run != MT_API.RUN_OFF)
            {
                Thread.Sleep(100);
                MT_API.MT_Get_Axis_Software_P_Now(axis, ref position);
                // The status is read after the position, so the loop still prints the line from
                // the poll that first sees RUN_OFF before it exits.
                MT_API.MT_Get_Axis_Status_Run(axis, ref run);
                Console.WriteLine("  position " + position + " steps = "
                    + MT_API.MT_Help_Step_Line_Steps_To_Real(STEP_ANGLE, DIV, PITCH, LINE_RATIO, position) + " mm");
            }
        }
    }
}
