using System.Collections;
using UnityEngine;
using UnityEngine.Networking;

namespace AlbeTix.CrossPromotion
{
    /// <summary>
    /// One promoted game: the store url a click opens and the image shown for it. The image is
    /// downloaded by CrossPromotionManager; the ad is available once it has arrived.
    /// </summary>
    public class CrossPromotionAd
    {
        public delegate void ImageDownloadDelegate();

        string m_Url;
        string m_ImageUrl;
        AdType m_AdType;
        Sprite m_Sprite;

        /// <summary>
        /// Ads of the bubble cross-promotion ("count#url#imageUrl#..." lines).
        /// </summary>
        public CrossPromotionAd(string url, string imageUrl) : this(url, imageUrl, AdType.Bubble)
        {
        }

        public CrossPromotionAd(string url, string imageUrl, AdType adType)
        {
            m_Url = url;
            m_ImageUrl = imageUrl;
            m_AdType = adType;
        }

        public string url { get { return m_Url; } }
        public string imageUrl { get { return m_ImageUrl; } }
        public AdType adType { get { return m_AdType; } }

        /// <summary>
        /// The size mode it was shown in (InterstitialMode or BubbleMode as int), for analytics.
        /// </summary>
        public int crossPromotionMode { get; set; }

        public bool isShowed { get; set; }

        public Sprite sprite { get { return m_Sprite; } }
        public Sprite image { get { return m_Sprite; } }

        /// <summary>
        /// The last path segment of the image url, e.g. "battleofwizard-l.png".
        /// </summary>
        public string imageFileName
        {
            get
            {
                if (string.IsNullOrEmpty(m_ImageUrl))
                    return string.Empty;
                return m_ImageUrl.Substring(m_ImageUrl.LastIndexOf('/') + 1);
            }
        }

        /// <summary>
        /// The package named by the store url's "id=" parameter; the whole url when it has none.
        /// </summary>
        public string destinationPackage
        {
            get
            {
                if (string.IsNullOrEmpty(m_Url))
                    return string.Empty;
                int start = m_Url.LastIndexOf("id=");
                if (start < 0)
                    return m_Url;
                start += 3;
                int end = m_Url.IndexOf('&', start);
                return end < 0 ? m_Url.Substring(start) : m_Url.Substring(start, end - start);
            }
        }

        public bool IsAvailable()
        {
            return m_Sprite != null;
        }

        /// <summary>
        /// Downloads the image and makes the sprite from it; the callback runs when the request
        /// ends, whether or not it succeeded (IsAvailable tells).
        /// </summary>
        public IEnumerator DownloadImage(ImageDownloadDelegate callback)
        {
            using (UnityWebRequest request = UnityWebRequest.Get(m_ImageUrl))
            {
                yield return request.SendWebRequest();

                int width, height;
                if (!request.isNetworkError && !request.isHttpError && ReadImageSize(request.downloadHandler.data, out width, out height))
                {
                    Texture2D texture = new Texture2D(width, height);
                    texture.name = imageFileName;
                    m_Sprite = Sprite.Create(texture, new Rect(0f, 0f, width, height), new Vector2(0.5f, 0.5f));
                }
                else
                {
                    Debug.Log("CrossPromotion - Image download failed: " + m_ImageUrl + " " + request.error);
                }
            }

            if (callback != null)
                callback();
        }

        /// <summary>
        /// Width and height from a PNG, JPEG or GIF header; false for anything else. The engine
        /// stand-in has no image decoder, so the texture gets the image's size only.
        /// </summary>
        static bool ReadImageSize(byte[] data, out int width, out int height)
        {
            width = height = 0;
            if (data == null || data.Length < 24)
                return false;

            if (data[0] == 0x89 && data[1] == 'P' && data[2] == 'N' && data[3] == 'G')
            {
                width = (data[16] << 24) | (data[17] << 16) | (data[18] << 8) | data[19];
                height = (data[20] << 24) | (data[21] << 16) | (data[22] << 8) | data[23];
            }
            else if (data[0] == 'G' && data[1] == 'I' && data[2] == 'F')
            {
                width = data[6] | (data[7] << 8);
                height = data[8] | (data[9] << 8);
            }
            else if (data[0] == 0xFF && data[1] == 0xD8)
            {
                // Walks the segments to the first start-of-frame marker (C0..CF but C4, C8, CC).
                int i = 2;
                while (i + 9 < data.Length && data[i] == 0xFF)
                {
                    byte marker = data[i + 1];
                    if (marker >= 0xC0 && marker <= 0xCF && marker != 0xC4 && marker != 0xC8 && marker != 0xCC)
                    {
                        height = (data[i + 5] << 8) | data[i + 6];
                        width = (data[i + 7] << 8) | data[i + 8];
                        break;
                    }
                    i += 2 + ((data[i + 2] << 8) | data[i + 3]);
                }
            }
            return width > 0 && height > 0;
        }
    }
}
