/*
 * Saves a double, an int and a string property of ManualTestData into a Memento. It then checks
 * that LoadState on a new instance returns true and restores all three values.
 */
using Genesis.Mementos;
using Xunit;

namespace MotionController.Tests
{
    public class ManualTestDataTests
    {
        [Fact]
        public void SavedStateLoadsIntoANewInstance()
        {
            ManualTestData saved = new ManualTestData();
            saved.MovePointY = 12.5;
            saved.MoveSurfaceType = 2;
            saved.MoveCurveExpZ = "T/10";
            Memento memento = new Memento();
            saved.SaveState(memento);

            ManualTestData loaded = new ManualTestData();
            Assert.True(loaded.LoadState(memento));
            Assert.Equal(12.5, loaded.MovePointY);
            Assert.Equal(2, loaded.MoveSurfaceType);
            Assert.Equal("T/10", loaded.MoveCurveExpZ);
        }
    }
}
