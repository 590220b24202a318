/*
 * Arguments for a shown banner: level number and banner type, without the gender and age that most
 * argument sets carry.
 */
namespace Assets.SyleLin.Interfaces.StandartEvents
{
    public interface IUMDBannerPresentedEventArgsSet : IUMDBaseEventArgs
    {
        [UMDOriginalName("level_number")]
        int LevelNumber { get; }
        [UMDOriginalName("banner_type")]
        string BannerType { get; }
    }
}
