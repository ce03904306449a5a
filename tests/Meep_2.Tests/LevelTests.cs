/*
 * Loads every level file into a fresh table and checks, for each mode and level, that the level's
 * TopPosition is -200 or less. It leaves the shared game in the menu state for the tests that
 * follow.
 */
using System.Collections;
using Xunit;
using static Meep_2.Tests.GameHost;

namespace Meep_2.Tests
{
    public class LevelTests
    {
        [Fact]
        public void EveryLevelFileLoadsWithItsTopAboveTheStart()
        {
            Run(Steps());
            IEnumerable Steps()
            {
                // A new two-by-21 table is loaded so that only levels read by this LoadLevels call
                // are checked. Mode 0 is read for levels 1 to 20 and mode 1 for levels 1 to 10.
                Levels.Level = new Levels.LevelObject[2, 21];
                Levels.LoadLevels();
                for (int mode = 0; mode < 2; mode++)
                    for (int level = 1; level <= (mode == 0 ? 20 : 10); level++)
                    {
                        GameProperties.GameMode = (GameProperties.GameModes)mode;
                        Levels.SetActiveLevel(level);
                        Assert(Levels.ActiveLevelObject.TopPosition <= -200, "level " + mode + "/" + level + " reaches above the start");
                    }
                GameProperties.GameState = GameProperties.GameStates.Menu;
                yield break;
            }
        }
    }
}
