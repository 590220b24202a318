/*
 * Holds a user ID and an InGame flag as plain settable properties.
 */
namespace BubbleBirds5.View.Facebook
{
    public class FBRequest
    {
        public string UserID { get; set; }

        public bool InGame { get; set; }
    }
}
