// Simulated motion controller API.  The functions keep the signatures of
// the device API, but no hardware is touched: eight axes are moved in
// software by a timer-driven kinematic model and every call returns
// immediately.

using System;
using System.Timers;

public class MT_API
{
    public const int R_OK = 0;
    public const int RUN_OFF = 0;
    public const int RUN_ON = 1;
    public const int DIR_NEG = 0;
    public const int DIR_POS = 1;
    public const int LIMIT_ON = 1;
    public const int LIMIT_OFF = 0;

    // State storage and timer.  The timer-based dynamics model below
    // simulates motion based on a commanded target with acceleration
    // and velocity limits.
    private static Timer s_timer = null;
    // Each axis keeps its acceleration, mode, run flag, velocity and
    // position targets and current velocity and position.  While an axis
    // runs, position and velocity are updated every Timer.Interval using
    // simple kinematic equations.  The state is reset in MT_Init() and
    // changed by the client via the MT_Set_Axis_* functions below.
    // Modes: 0 = home, 1 = velocity, 2 = position.
    private const int TIMER_INTERVAL = 100;  // milliseconds
    private static int[] s_acceleration = new int[AXIS_COUNT];
    private static int[] s_mode = new int[AXIS_COUNT];
    private static int[] s_run = new int[AXIS_COUNT];
    private static int[] s_velocity = new int[AXIS_COUNT];
    private static int[] s_position = new int[AXIS_COUNT];
    private static int[] s_targetVelocity = new int[AXIS_COUNT];
    private static int[] s_targetVelocityP = new int[AXIS_COUNT];
    private static int[] s_targetPosition = new int[AXIS_COUNT];
    private const int AXIS_COUNT = 8;

    /// <summary>
    /// Each call stops a timer left by an earlier MT_Init, then creates and starts a new one.
    /// </summary>
    public static int MT_Init()
    {
        if (s_timer != null) MT_DeInit();
        // Initialize default parameters.  Each axis starts in home mode with
        // acceleration 5000 units/s^2 and zero velocity/position.  The
        // target velocities are 5000 and the target position is zero.
        for (int i = 0; i < AXIS_COUNT; i++)
        {
            s_acceleration[i] = 5000;
            s_mode[i] = 0;
            s_run[i] = RUN_OFF;
            s_velocity[i] = 0;
            s_position[i] = 0;
            s_targetVelocity[i] = 5000;
            s_targetVelocityP[i] = 5000;
            s_targetPosition[i] = 0;
        }
        s_timer = new Timer();
        s_timer.Interval = TIMER_INTERVAL;
        s_timer.AutoReset = true;
        s_timer.Elapsed += MonitorTimer_Elapsed;
        s_timer.Start();
        return R_OK;
    }

    /// <summary>
    /// This throws NullReferenceException if MT_Init was never called.
    /// </summary>
    public static int MT_DeInit()
    {
        s_timer.Stop();
        s_timer.Dispose();
        return R_OK;
    }

    // Internal helper: monitor timer callback.  This advances the
    // simulated motion of every running axis according to its mode,
    // acceleration and targets.
    private static void MonitorTimer_Elapsed(object sender, ElapsedEventArgs e)
    {
        // The callback runs on a thread-pool thread, and nothing locks the shared arrays. Setters
        // called at the same time can be seen half-applied within a single tick.
        for (int axis = 0; axis < s_run.Length; axis++)
        {
            // Time step in seconds
            double dt = TIMER_INTERVAL / 1000.0;
            // Current velocity and position as doubles for better numerical behaviour
            double vCurrent = s_velocity[axis];
            double pCurrent = s_position[axis];
            if (s_run[axis] != RUN_OFF)
            {
                // Velocity reachable in this step and distance travelled
                // in this step, both based on the speed at the start of
                // the step and the acceleration magnitude.
                double vReachable = Math.Abs(vCurrent) + s_acceleration[axis] * dt;
                // vReachable and deltaP use the speed magnitude, so the model only ever
                // accelerates. Nothing slows an axis down before a target. Example with speed 1000,
                // acceleration 5000 and dt 0.1: vReachable = 1000 + 500 = 1500 and
                // deltaP = 100 + 25 = 125.
                double deltaP = Math.Abs(vCurrent) * dt + (s_acceleration[axis] * dt * dt) / 2.0;
                switch (s_mode[axis])
                {
                    case 2:
                        {
                            // Position mode: drive towards the target position at
                            // a limited feed rate.  newPosition is limited so that
                            // the target is not passed.
                            double newPosition;
                            // The target is clamped so the axis stops exactly on it instead of
                            // overshooting. The stop check below relies on that equality after the
                            // Int32 conversion.
                            if (pCurrent > s_targetPosition[axis])
                            {
                                newPosition = pCurrent - deltaP;
                                if (newPosition < s_targetPosition[axis]) newPosition = s_targetPosition[axis];
                            }
                            else
                            {
                                newPosition = pCurrent + deltaP;
                                if (newPosition > s_targetPosition[axis]) newPosition = s_targetPosition[axis];
                            }
                            // Convert.ToInt32 rounds half to even and throws OverflowException
                            // beyond the Int32 range. That exception would escape inside the timer
                            // callback.
                            s_position[axis] = Convert.ToInt32(newPosition);
                            // Limit velocity to the maximum position velocity
                            double vLimit = vReachable;
                            if (vLimit > Math.Abs(s_targetVelocityP[axis])) vLimit = Math.Abs(s_targetVelocityP[axis]);
                            // The sign comes from the position before this step. It is then
                            // cleared when the target is reached.
                            s_velocity[axis] = Convert.ToInt32(pCurrent > s_targetPosition[axis] ? -vLimit : vLimit);
                            if (s_position[axis] == s_targetPosition[axis])
                            {
                                s_run[axis] = RUN_OFF;
                                s_velocity[axis] = 0;
                            }
                            break;
                        }
                    case 1:
                        {
                            // Velocity mode: drive towards the target velocity with
                            // limited acceleration.  Position is updated based on
                            // the current velocity.
                            // The step is capped by the target speed, so a target of zero holds
                            // the position.
                            if (deltaP > Math.Abs(s_targetVelocity[axis]) * dt) deltaP = Math.Abs(s_targetVelocity[axis]) * dt;
                            double newPosition;
                            // The direction of travel follows the sign of the target velocity,
                            // as the velocity below does.
                            if (s_targetVelocity[axis] >= 0)
                            {
                                newPosition = pCurrent + deltaP;
                            }
                            else
                            {
                                newPosition = pCurrent - deltaP;
                            }
                            s_position[axis] = Convert.ToInt32(newPosition);
                            // Limit velocity magnitude to the target
                            double vLimit = vReachable;
                            // The magnitude is capped by the target, and the sign is taken from
                            // the target. Velocity mode never stops on its own; only the stop and
                            // halt calls clear the run flag.
                            if (vLimit > Math.Abs(s_targetVelocity[axis])) vLimit = Math.Abs(s_targetVelocity[axis]);
                            s_velocity[axis] = Convert.ToInt32(s_targetVelocity[axis] >= 0 ? vLimit : -vLimit);
                            break;
                        }
                    case 0:
                        {
                            // Home mode: drive towards position zero with the home
                            // speed.  The axis stops when zero is reached.
                            double newPosition = pCurrent > 0 ? pCurrent - deltaP : pCurrent + deltaP;
                            // A sign change or zero in pCurrent * newPosition means zero was
                            // reached or passed, so the position snaps to zero. At pCurrent == 0
                            // the product is zero and the axis stops at once.
                            s_position[axis] = Convert.ToInt32(pCurrent * newPosition <= 0 ? 0 : newPosition);
                            double vLimit = vReachable;
                            // Home speed shares s_targetVelocity with velocity mode.
                            // MT_Set_Axis_Home_V therefore overwrites the velocity target, and the
                            // reverse is also true.
                            if (vLimit > Math.Abs(s_targetVelocity[axis])) vLimit = Math.Abs(s_targetVelocity[axis]);
                            s_velocity[axis] = Convert.ToInt32(pCurrent > 0 ? -vLimit : vLimit);
                            if (s_position[axis] == 0)
                            {
                                s_run[axis] = RUN_OFF;
                                s_velocity[axis] = 0;
                            }
                            break;
                        }
                    default:
                        {
                            // Unknown mode: do nothing
                            break;
                        }
                }
            }
            else
            {
                // Axis stopped: velocity is zero
                s_velocity[axis] = 0;
                // When stopped do not update position
            }
        }
    }

    public static int MT_Open_USB()
    {
        // No-op: return success without performing any device open.
        return R_OK;
    }

    public static int MT_Close_USB()
    {
        // No-op: return success without performing any device close.
        return R_OK;
    }

    public static int MT_Check()
    {
        // No-op: there is no device to check; report success.
        return R_OK;
    }

    // Getter/setter functions below read or write the simulated state.
    public static int MT_Get_Axis_Acc(ushort AObj, ref int pValue)
    {
        pValue = s_acceleration[AObj];
        return R_OK;
    }
    public static int MT_Set_Axis_Acc(ushort AObj, int Value)
    {
        s_acceleration[AObj] = Value;
        return R_OK;
    }
    /// <summary>
    /// Deceleration and acceleration share one slot, so setting one changes the other.
    /// </summary>
    public static int MT_Get_Axis_Dec(ushort AObj, ref int pValue)
    {
        pValue = s_acceleration[AObj];
        return R_OK;
    }
    public static int MT_Set_Axis_Dec(ushort AObj, int Value)
    {
        s_acceleration[AObj] = Value;
        return R_OK;
    }
    public static int MT_Get_Axis_Mode(ushort AObj, ref int pValue)
    {
        pValue = s_mode[AObj];
        return R_OK;
    }
    public static int MT_Set_Axis_Mode_Velocity(ushort AObj)
    {
        s_mode[AObj] = 1;
        return R_OK;
    }

    public static int MT_Set_Axis_Mode_Position(ushort AObj)
    {
        s_mode[AObj] = 2;
        return R_OK;
    }

    public static int MT_Get_Axis_Velocity_V_Target(ushort AObj, ref int pValue)
    {
        pValue = s_targetVelocity[AObj];
        return R_OK;
    }
    /// <summary>
    /// Setting the target also starts motion, in whatever mode is current. Select the mode first.
    /// </summary>
    public static int MT_Set_Axis_Velocity_V_Target_Abs(ushort AObj, int Value)
    {
        s_targetVelocity[AObj] = Value;
        s_run[AObj] = RUN_ON;
        return R_OK;
    }

    /// <summary>
    /// This adds to the stored target, not to the current velocity, and can overflow Int32
    /// silently.
    /// </summary>
    public static int MT_Set_Axis_Velocity_V_Target_Rel(ushort AObj, int Value)
    {
        // Relative velocity changes simply add the new value to the current
        // target and start motion.
        s_targetVelocity[AObj] += Value;
        s_run[AObj] = RUN_ON;
        return R_OK;
    }
    public static int MT_Set_Axis_Velocity_Stop(ushort AObj)
    {
        s_run[AObj] = RUN_OFF;
        return R_OK;
    }
    public static int MT_Get_Axis_Position_V_Max(ushort AObj, ref int pValue)
    {
        pValue = s_targetVelocityP[AObj];
        return R_OK;
    }
    /// <summary>
    /// This only caps position-mode speed and does not start motion.
    /// </summary>
    public static int MT_Set_Axis_Position_V_Max(ushort AObj, int Value)
    {
        s_targetVelocityP[AObj] = Value;
        return R_OK;
    }
    public static int MT_Set_Axis_Position_P_Target_Abs(ushort AObj, int Value)
    {
        s_targetPosition[AObj] = Value;
        s_run[AObj] = RUN_ON;
        return R_OK;
    }

    /// <summary>
    /// This is relative to the previous target, not to the current position. After a stop midway,
    /// the new target accumulates onto the unreached one.
    /// </summary>
    public static int MT_Set_Axis_Position_P_Target_Rel(ushort AObj, int Value)
    {
        s_targetPosition[AObj] += Value;
        s_run[AObj] = RUN_ON;
        return R_OK;
    }
    public static int MT_Set_Axis_Position_Stop(ushort AObj)
    {
        s_run[AObj] = RUN_OFF;
        return R_OK;
    }
    public static int MT_Set_Axis_Mode_Home_Home_Zero(ushort AObj)
    {
        s_mode[AObj] = 0;
        return R_OK;
    }
    /// <summary>
    /// This starts motion even if the mode is not home.
    /// </summary>
    public static int MT_Set_Axis_Home_V(ushort AObj, int Value)
    {
        s_targetVelocity[AObj] = Value;
        s_run[AObj] = RUN_ON;
        return R_OK;
    }
    /// <summary>
    /// Zeroing velocity here, unlike the velocity and position stop calls, makes the next start
    /// accelerate from rest. The other stops keep the speed only until the next tick clears it.
    /// </summary>
    public static int MT_Set_Axis_Home_Stop(ushort AObj)
    {
        s_run[AObj] = RUN_OFF;
        s_velocity[AObj] = 0;
        return R_OK;
    }
    public static int MT_Set_Axis_Halt(ushort AObj)
    {
        s_run[AObj] = RUN_OFF;
        s_velocity[AObj] = 0;
        return R_OK;
    }
    public static int MT_Set_Axis_Halt_All()
    {
        for (int i = 0; i < s_run.Length; i++)
        {
            s_run[i] = RUN_OFF;
            s_velocity[i] = 0;
        }
        return R_OK;
    }
    public static int MT_Get_Axis_V_Now(ushort AObj, ref int pValue)
    {
        pValue = s_velocity[AObj];
        return R_OK;
    }
    public static int MT_Get_Axis_Software_P_Now(ushort AObj, ref int pValue)
    {
        pValue = s_position[AObj];
        return R_OK;
    }
    /// <summary>
    /// This does not touch the target, so a running position move continues toward the old absolute
    /// target.
    /// </summary>
    public static int MT_Set_Axis_Software_P_Now(ushort AObj, int Value)
    {
        s_position[AObj] = Value;
        return R_OK;
    }
    public static int MT_Get_Axis_Status2(ushort AObj, ref int pRun, ref int pDir,
                                          ref int pNeg, ref int pPos, ref int pZero,
                                          ref int pMode)
    {
        pRun = s_run[AObj];
        // direction: 1 if velocity is positive, else 0
        pDir = (s_velocity[AObj] > 0) ? DIR_POS : DIR_NEG;
        // Limits are always reported as off in simulation
        pNeg = LIMIT_OFF;
        pPos = LIMIT_OFF;
        pZero = LIMIT_OFF;
        pMode = s_mode[AObj];
        return R_OK;
    }
    public static int MT_Get_Axis_Status_Run(ushort AObj, ref int pRun)
    {
        pRun = s_run[AObj];
        return R_OK;
    }
    public static int MT_Get_Axis_Status_Mode(ushort AObj, ref int pMode)
    {
        pMode = s_mode[AObj];
        return R_OK;
    }
    /// <summary>
    /// These only return success. No software limit is applied to motion.
    /// </summary>
    public static int MT_Set_Axis_Software_Limit_Neg_Value(ushort AObj, int Value)
    {
        return R_OK;
    }
    public static int MT_Set_Axis_Software_Limit_Pos_Value(ushort AObj, int Value)
    {
        return R_OK;
    }
    public static int MT_Set_Axis_Software_Limit_Enable(ushort AObj)
    {
        return R_OK;
    }
    public static int MT_Set_Axis_Software_Limit_Disable(ushort AObj)
    {
        return R_OK;
    }
    /// <summary>
    /// Example with step angle 1.8, div 16, pitch 5 and ratio 1: stepsPerRev = 3200, and a value of
    /// 10 gives 10 / 5 * 3200 = 6400 steps. A zero step angle, pitch or ratio yields infinity or
    /// NaN, and Convert.ToInt32 then throws.
    /// </summary>
    public static int MT_Help_Step_Line_Real_To_Steps(double AStepAngle, int ADiv, double APitch,
                                                      double ALineRatio, double AValue)
    {
        // Compute the number of steps needed to move AValue distance along the line.
        // The number of steps per revolution is (360 / stepAngle) * div.  Multiply
        // by the number of revolutions, the distance divided by (pitch * lineRatio).
        double stepsPerRev = 360.0 / AStepAngle * ADiv;
        double distancePerStep = APitch * ALineRatio;
        double steps = AValue / distancePerStep;
        return Convert.ToInt32(stepsPerRev * steps);
    }

    public static double MT_Help_Step_Line_Steps_To_Real(double AStepAngle, int ADiv, double APitch,
                                                         double ALineRatio, int AValue)
    {
        double stepsPerRev = 360.0 / AStepAngle * ADiv;
        double distancePerStep = APitch * ALineRatio;
        // This is the inverse of the conversion above. In the same example, 6400 steps maps back
        // to 10.
        return AValue / stepsPerRev * distancePerStep;
    }
}
