/*
 * Friend list filters Invited, App and All, numbered 0 to 2.
 */
namespace BubbleBirds5.View.Facebook {
    public enum FriendsListType {
        Invited,
        App,
        All
    }
}
