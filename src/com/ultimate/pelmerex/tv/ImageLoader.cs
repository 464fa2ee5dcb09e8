using System;
using BestHTTP;
using UnityEngine.UI;

namespace com.ultimate.pelmerex.tv
{
    public static class ImageLoader
    {
        /// <summary>
        /// Loads the image at the media server plus path into the RawImage; null when that is no web address.
        /// </summary>
        public static HTTPRequest LoadLogo(string path, RawImage image)
        {
            if (!Uri.TryCreate(AppPrefs.GetMediaServer() + path, UriKind.Absolute, out var uri) || !uri.Scheme.StartsWith("http"))
            {
                return null;
            }

            return new HTTPRequest(uri, (request, response) =>
            {
                if (response != null && response.IsSuccess && image != null)
                {
                    image.texture = response.DataAsTexture2D;
                }
            }).Send();
        }
    }
}
