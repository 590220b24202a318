using System.Collections.Generic;
using System.Linq;
using BubbleBirds5.ABTest;
using BubbleBirds5.Game;
using BubbleBirds5.Logger;
using BubbleBirds5.Model.Game;
using CalveVel.Helpers.Singleton;
using Game.GameObjects.GameBoard.GameBoardBuilder;
using Game.GameObjects.GameBoard.GameBoardGenerator;
using Game.GameObjects.GameBoard.GameBoardGenerator.Test;
using Game.Tests.Support;
using Xunit;
using Color = BubbleBirds5.Model.Game.Birds.Color;

namespace Game.Tests.Ops
{
    // The board generator as the tester's commands reach it: BoardBuilderSettingsController reads
    // LevelGeneratorConfig.json (domain in thousandths) and gives a level's settings only in A/B
    // group "c" (divider other than 1 and -1, set by ITABTestSetGroup); GameBoardGenerator colours a
    // level's pattern in clusters of the domain's size.
    [Collection("Engine")]
    public class BoardGeneratorTests
    {
        [Fact]
        public void ABoardIsColouredFromTheGeneratorsSettings()
        {
            GameRun run = GameRun.Start();
            try
            {
                Assert.True(OpsRun.StepUntilPlay(run), run.ActiveSceneName);
                var settings = new BoardBuilderSettingsController();
                settings.Init(PermanentSingleton<LoggerController>.Instance.Logger);
                Assert.True(run.StepUntil(() => settings.IsInitialized, 10f));

                // Group "a" (the default divider 1) leaves every level unmodified.
                Assert.Equal(0f, settings.GetLevelSettings(3).DomainSize);
                Assert.False(settings.IsLevelEditable(3));

                ABTestController.Parametres.SetTestMinDifficultyDivider(2);
                BoardBuliderLevelSettings level3 = settings.GetLevelSettings(3);
                Assert.Equal(1.25f, level3.DomainSize);
                Assert.Equal(1, level3.Difficulty);
                Assert.True(level3.MixObstacles);
                Assert.Equal(0f, settings.GetLevelSettings(40).DomainSize);

                // Level 1's domain of 1.0 makes one-cell clusters: no two neighbours share a colour.
                var pattern = new Dictionary<GameBoardPoint, ElementType>();
                for (int x = 0; x < 8; x++)
                    for (int y = 0; y < 6; y++)
                        pattern.Add(new GameBoardPoint(x, y), ElementType.BirdSimple);
                Color[] colors = ITGeneratorTestConsts.Colors.Take(4).ToArray();
                var generator = new GameBoardGenerator();
                generator.Init();
                Dictionary<GameBoardPoint, Color> board = generator.CreateRandomBoard(pattern, 0, 7, 0, 5, colors,
                    settings.GetLevelSettings(1).DomainSize);

                foreach (GameBoardPoint cell in pattern.Keys)
                {
                    Assert.Contains(board[cell], colors);
                    int bonus = cell.X % 2 == 0 ? 0 : 1;
                    var right = new[] { new GameBoardPoint(cell.X, cell.Y + 1), new GameBoardPoint(cell.X + 1, cell.Y - 1 + bonus), new GameBoardPoint(cell.X + 1, cell.Y + bonus) };
                    foreach (GameBoardPoint next in right.Where(pattern.ContainsKey))
                        Assert.NotEqual(board[cell], board[next]);
                }
            }
            finally
            {
                ABTestController.Parametres.SetTestMinDifficultyDivider(1);
                run.Delete();
            }
        }
    }
}
