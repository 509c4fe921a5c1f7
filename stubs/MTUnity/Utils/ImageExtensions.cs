// Working replacement of the company framework's ImageExtensions, written from its callers.
using UnityEngine.UI;

namespace MTUnity.Utils
{
    public static class ImageExtensions
    {
        /// <summary>Sizes the image to its sprite's own size; nothing happens without a sprite.</summary>
        public static void SetSizeAsSpriteNativeSize(this Image image)
        {
            if (image == null || image.sprite == null)
            {
                return;
            }
            image.SetNativeSize();
        }
    }
}
