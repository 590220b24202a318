/*
 * Receives OnUpdate and OnLateUpdate calls from whatever drives updates.
 */
namespace BubbleBirds5.Utility.Update
{
    public interface IUpdateListner
    {
        void OnUpdate();
        void OnLateUpdate();
    }
}
