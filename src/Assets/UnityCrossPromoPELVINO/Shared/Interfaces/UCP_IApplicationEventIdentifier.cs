/*
 * Read-only data an app event can carry: score, level, time, currency count and a campaign id.
 */
namespace Assets.UnityCrossPromoPELVINO.Shared.Interfaces
{
    public interface UCP_IApplicationEventIdentifier
    {
        int Score { get; }

        int LevelNumber { get; }

        int Time { get; }
        
        int CurrencyCount { get; }

        string AdCampaignId { get; }
    }
}
