// Stand-in for the Unity Ads 3.x package. It is not Unity Ads: no ad is ever ready or shown,
// unless a test's own call makes the next one finish; the banner's show and hide are only recorded.
using System;

namespace UnityEngine.Advertisements
{
    public enum ShowResult
    {
        Failed,
        Skipped,
        Finished
    }

    public class ShowOptions
    {
        public Action<ShowResult> resultCallback { get; set; }
    }

    public static class Advertisement
    {
        private static bool nextAdFinishes;

        public static bool isShowing { get { return false; } }

        public static void Initialize(string gameId)
        {
        }

        /// <summary>Only the banner placement is loaded; a video is ready only when a test says so.</summary>
        public static bool IsReady(string placementId)
        {
            return placementId == "banner" || nextAdFinishes;
        }

        public static void Show()
        {
        }

        /// <summary>The result comes back on the next frame, once the video has been watched.</summary>
        public static void Show(string placementId, ShowOptions options)
        {
            ShowResult result = nextAdFinishes ? ShowResult.Finished : ShowResult.Failed;
            nextAdFinishes = false;
            Notes.Add("ads: video " + result);
            Engine.nextFrame.Add(() => options?.resultCallback?.Invoke(result));
        }

        /// <summary>For a test's own call only: the next video is ready and is watched to the end.</summary>
        internal static void FinishNextAd()
        {
            nextAdFinishes = true;
        }

        internal static void Reset()
        {
            nextAdFinishes = false;
            Banner.shown = false;
        }

        public static class Banner
        {
            internal static bool shown;

            public static void Show(string placementId)
            {
                if (!shown)
                {
                    Notes.Add("ads: banner shown");
                }
                shown = true;
            }

            public static void Hide(bool destroy = false)
            {
                if (shown)
                {
                    Notes.Add("ads: banner hidden");
                }
                shown = false;
            }
        }
    }
}
