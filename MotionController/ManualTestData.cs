/*
 * Holds the settings for manual point, surface and curve moves, gives each one a default in the
 * constructor, and copies all of them to and from a Genesis memento. SaveState writes and
 * LoadState reads the same key strings, each spelled like its property name, with the same value
 * type per key. This pairing is what lets state saved by one be read back by the other. Both
 * methods return true whatever the memento holds, because neither checks any result.
 */
using System.Text;
using Genesis.Mementos;

namespace MotionController
{
    public class ManualTestData
    {
        /// <summary>
        /// The values set here are what a fresh instance holds until LoadState runs. LoadState then
        /// overwrites every one of them.
        /// </summary>
        public ManualTestData()
        {
            MovePointX = 1;
            MovePointY = 1;
            MovePointZ = 1;

            // MoveSurfaceType is only stored and restored in this class, and no value of it is
            // given a meaning here. Both surface ranges default to 0 through 20, with line spacing
            // and step length of 2.
            MoveSurfaceType = 0;
            MoveSurfaceStart1 = 0;
            MoveSurfaceEnd1 = 20;
            MoveSurfaceStart2 = 0;
            MoveSurfaceEnd2 = 20;
            MoveSurfaceLineSpace = 2;
            MoveSurfaceStepLength = 2;
            MoveSurfaceStepInterval = 0.5;

            // Read as ordinary math in T, these defaults trace a circle of radius 30 about (30,
            // 30) in the XY plane, with Z held at 0. Because 3.14 stands in for pi, T = 360 gives
            // an angle of 6.28 rather than a full turn, so the last point falls slightly short of
            // closing the circle.
            MoveCurveExpX = "30+30*Cos(3.14*T/180)";
            MoveCurveExpY = "30+30*Sin(3.14*T/180)";
            MoveCurveExpZ = "0";
            MoveCurveStepInterval = 0.5;
            // T runs from 0 to 360 in steps of 1, which gives 361 values when both ends are
            // counted.
            MoveCurveStartT = 0;
            MoveCurveEndT = 360;
            MoveCurveStepT = 1;
        }

        public double MovePointX
        {
            get;
            set;
        }
        public double MovePointY
        {
            get;
            set;
        }
        public double MovePointZ
        {
            get;
            set;
        }

        public int MoveSurfaceType
        {
            get;
            set;
        }
        public double MoveSurfaceStart1
        {
            get;
            set;
        }
        public double MoveSurfaceEnd1
        {
            get;
            set;
        }
        public double MoveSurfaceStart2
        {
            get;
            set;
        }
        public double MoveSurfaceEnd2
        {
            get;
            set;
        }

        public double MoveSurfaceLineSpace
        {
            get;
            set;
        }

        public double MoveSurfaceStepLength
        {
            get;
            set;
        }

        public double MoveSurfaceStepInterval
        {
            get;
            set;
        }

        public string MoveCurveExpX
        {
            get;
            set;
        }

        public string MoveCurveExpY
        {
            get;
            set;
        }

        public string MoveCurveExpZ
        {
            get;
            set;
        }

        public double MoveCurveStepInterval
        {
            get;
            set;
        }

        public double MoveCurveStartT
        {
            get;
            set;
        }

        public double MoveCurveEndT
        {
            get;
            set;
        }

        public double MoveCurveStepT
        {
            get;
            set;
        }

        /// <summary>
        /// Each property is read with the getter that matches the type SaveState used for its key.
        /// MoveSurfaceType alone goes through GetInteger, and the three expressions go through
        /// GetString.
        /// </summary>
        public bool LoadState(Genesis.IMemento memento)
        {
            MovePointX = memento.GetDouble("MovePointX");
            MovePointY = memento.GetDouble("MovePointY");
            MovePointZ = memento.GetDouble("MovePointZ");

            MoveSurfaceType = memento.GetInteger("MoveSurfaceType");
            MoveSurfaceStart1 = memento.GetDouble("MoveSurfaceStart1");
            MoveSurfaceEnd1 = memento.GetDouble("MoveSurfaceEnd1");
            MoveSurfaceStart2 = memento.GetDouble("MoveSurfaceStart2");
            MoveSurfaceEnd2 = memento.GetDouble("MoveSurfaceEnd2");
            MoveSurfaceLineSpace = memento.GetDouble("MoveSurfaceLineSpace");
            MoveSurfaceStepLength = memento.GetDouble("MoveSurfaceStepLength");
            MoveSurfaceStepInterval = memento.GetDouble("MoveSurfaceStepInterval");

            MoveCurveExpX = memento.GetString("MoveCurveExpX");
            MoveCurveExpY = memento.GetString("MoveCurveExpY");
            MoveCurveExpZ = memento.GetString("MoveCurveExpZ");
            MoveCurveStepInterval = memento.GetDouble("MoveCurveStepInterval");
            MoveCurveStartT = memento.GetDouble("MoveCurveStartT");
            MoveCurveEndT = memento.GetDouble("MoveCurveEndT");
            MoveCurveStepT = memento.GetDouble("MoveCurveStepT");

            return true;
        }

        /// <summary>
        /// The key strings here must stay identical to those in LoadState. If a property is renamed
        /// and its key string changed in only one of the two methods, values saved earlier would no
        /// longer be read back.
        /// </summary>
        public bool SaveState(Genesis.IMemento memento)
        {
            memento.PutDouble("MovePointX", MovePointX);
            memento.PutDouble("MovePointY", MovePointY);
            memento.PutDouble("MovePointZ", MovePointZ);

            memento.PutInteger("MoveSurfaceType", MoveSurfaceType);
            memento.PutDouble("MoveSurfaceStart1", MoveSurfaceStart1);
            memento.PutDouble("MoveSurfaceEnd1", MoveSurfaceEnd1);
            memento.PutDouble("MoveSurfaceStart2", MoveSurfaceStart2);
            memento.PutDouble("MoveSurfaceEnd2", MoveSurfaceEnd2);
            memento.PutDouble("MoveSurfaceLineSpace", MoveSurfaceLineSpace);
            memento.PutDouble("MoveSurfaceStepLength", MoveSurfaceStepLength);
            memento.PutDouble("MoveSurfaceStepInterval", MoveSurfaceStepInterval);

            memento.PutString("MoveCurveExpX", MoveCurveExpX);
            memento.PutString("MoveCurveExpY", MoveCurveExpY);
            memento.PutString("MoveCurveExpZ", MoveCurveExpZ);
            memento.PutDouble("MoveCurveStepInterval", MoveCurveStepInterval);
            memento.PutDouble("MoveCurveStartT", MoveCurveStartT);
            memento.PutDouble("MoveCurveEndT", MoveCurveEndT);
            memento.PutDouble("MoveCurveStepT", MoveCurveStepT);

            return true;
        }
    }
}
