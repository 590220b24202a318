/*
 * Game modes: normal and bonuse.
 */
namespace BubbleBirds5.Settings
{
    public enum GameMode
    {
        normal,
        bonuse
    }
} 
