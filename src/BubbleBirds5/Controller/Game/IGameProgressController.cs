/*
 * Drives level progress in a game scene. Init supplies the profile, quest notifications and game
 * view. Later calls report round start and end, the result view, exit or restart and forced
 * completion. It builds level result data from points, prolongation and power-up counts, picks a
 * win state from scores, and decides whether to show the next level or exit to the map.
 */
using Analytics.DataProvider;
using Assets.Scripts.QuestSystem.Interfaces;
using BubbleBirds5.Model.Level;
using BubbleBirds5.Model.Profile;
using BubbleBirds5.View.Game;
using static BubbleBirds5.View.Game.ResultView;
using CalveVel.Profile.Progress;

namespace BubbleBirds5.Controller.Game
{
    public interface IGameProgressController
    {
        void Init(Profile profile, IQuestNotification questNotification, GameView gameView);
    	bool IsNeedExitToMap();
    	StateWinView GetStateWin(int scores);
    	bool ShowNextLevel(bool isSuccess);
    	void ForceCompleteCurrentLevel();
    	void OnExitOrRestartLevel();
    	void OnStartNewRound();
    	void OnEndRound(LevelResultData levelResult);
    	void OnShowResultView(LevelResultData levelResult);
    	void Destroy();
    	int GetObjectivesLeft();
    	LevelResultData GetLevelResultData(bool success, int points, int countBuyProlongation, int countAdProlongation, int powerUpsCount);

    	LevelFileData GetCurrentLevelData();
    	ILevelProgress GetLevelProgress(LevelFileData fileData);
    }
}
