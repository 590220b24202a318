/*
 * Observer pattern pair: subjects register and remove observers and notify them with an argument
 * of any type.
 */
namespace Assets.Scripts.UCP.Interfaces
{
    public interface IObserver
    {
        void UpdateState<T>(T args);
    }

    public interface ISubject
    {
        void RegisterObserver(IObserver observer);
        void RemoveObserver(IObserver observer);
        void NotifyObservers<T>(T args);
    }
}
