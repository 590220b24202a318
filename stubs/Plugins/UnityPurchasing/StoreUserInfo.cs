// Stand-in for the Unity Channel store's UserInfo (UnityEngine.Store): the analytics wrappers only name it in an overload.
namespace UnityEngine.Store
{
    public class UserInfo
    {
    }
}
