/*
 * Labels for progress items. Values count from none at 0 in declaration order, so initGame is 6
 * and downloadContent2 is 28. Inserting a member shifts every later value.
 */
namespace BubbleBirds5.ProgressBar.Logic {
    public enum ProgressType {
        none,
        LoadingProgress,
        initScene,
        transitionToMenu,
        initMenu,
        transitionToGame,
        initGame,
        downloadContent,
        initLogger,
        checkAppState,
        checkGdpr,
        mandatoryContent,
        loadMap,
        loadShopItems,
        loadPurchaseContainer,
        getTime,
        loadProfile,
        getUserInfo,
        abTestInit,
        loadMaterials,
        initUpdateVersion,
        initializeGPGS,
        initChallenges,
        initRewardsAds,
        initOffers,
        navigationManager,
        bootstraperscene,
        downloadContent1,
        downloadContent2
    }
}
