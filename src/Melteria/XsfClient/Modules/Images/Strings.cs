/*
 * JSON keys for the images answer: the image list, and the hash and way of each image.
 */
namespace Melteria.XsfClient.Modules.Images
{
    internal static class Strings
    {
        public const string IMAGES = "images";
        public const string HASH = "hash";
        public const string WAY = "way";
    }
}
