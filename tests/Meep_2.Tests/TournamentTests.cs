/*
 * Plays a three-level tournament through the menu and checks how each level win is counted. Player
 * two wins the first level and player one the other two, so each player's count moves on its own.
 * After the last level, Enter must leave the game on the victory screen, where Game1.Draw shows
 * the final result.
 */
using System.Collections;
using Microsoft.Xna.Framework.Input;
using Xunit;
using static Meep_2.Tests.GameHost;

namespace Meep_2.Tests
{
    public class TournamentTests
    {
        [Fact]
        public void AThreeLevelTournamentCountsEachWinAndStopsAfterItsLastLevel()
        {
            Run(Steps(), 120);
            IEnumerable Steps()
            {
                Fresh(false);
                MenuObject.MenuState = MenuObject.MenuStates.ShowLevelList;
                MenuObject.ActiveMenuItem = 1;
                // From list entry 1, three Downs and one Up choose the three-level length, and
                // LeftControl lets player two join before play starts.
                for (int i = 0; i < 3; i++) yield return Tap(Keys.Down);
                yield return Tap(Keys.Up);
                yield return Tap(Keys.Enter);
                yield return Tap(Keys.LeftControl);
                GameProperties.TournamentObject tournament = GameProperties.ActiveTournament;
                Assert(tournament.LevelsToPlay == 3 && GameProperties.GameMode == GameProperties.GameModes.MultiPlayer, "player two joins a three-level tournament");

                for (int round = 0; round < 3; round++)
                {
                    yield return Until(() => GameProperties.PlayState == GameProperties.PlayStates.Play && GameProperties.GameState == GameProperties.GameStates.Play, "play", 800);
                    Assert(GameProperties.ActiveLevel == tournament.LevelArray[round], "the drawn level " + round);
                    // Round 0 is won by Meeps[1] and the later rounds by Meeps[0], so Player2Won
                    // stays at 1 after the first round.
                    PlayTests.PlaceOnTop(Game1.Meeps[round == 0 ? 1 : 0]);
                    yield return Until(() => GameProperties.PlayState == GameProperties.PlayStates.Victory, "victory", 200);
                    Assert(GameProperties.ActiveTournament.Player2Won == 1, "player two's win counts for player two");
                    yield return Tap(Keys.Enter);
                }
                // CurrentLevel 2 equals LevelsToPlay - 1, the last level, and the 2 : 1 score
                // makes Draw title player one as the tournament winner.
                Assert(GameProperties.ActiveTournament.Player1Won == 2 && GameProperties.ActiveTournament.CurrentLevel == 2, "two wins for player one");
                Assert(GameProperties.PlayState == GameProperties.PlayStates.Victory, "Enter does nothing after the last level");
                GameProperties.GameState = GameProperties.GameStates.Menu;
            }
        }
    }
}
