/*
 * Declares the ad slot kinds, orientation and callback contracts for the Pangle SDK under
 * ByteDance.Union. Loading uses a load listener with two callbacks: OnError with a code and
 * message, or a success callback carrying the loaded ad or list of ads. Once an ad is shown, an
 * interaction listener receives its show, click, skip, timeout or dismiss events. The dislike
 * listener reports the option a user picked, or that they cancelled.
 */
using System.Collections.Generic;
using UnityEngine;
namespace ByteDance.Union
{
    /// <summary>
    /// Values count from 0 in order, so Banner is 0 and DrawFeed is 7.
    /// </summary>
    public enum AdSlotType
    {
        Banner,
        InteractionAd,
        Splash,
        CachedSplash,
        Feed,
        RewardVideo,
        FullScreenVideo,
        DrawFeed,
    }

    public enum AdOrientation
    {
        Vertical,
        Horizontal
    }

    #region Interactive Listeners

    #region Banner

    public interface IBannerAdInteractionListener
    {
        /// <summary>
        /// The int passed here and to OnAdShow is handed over unchanged; this interface gives it no
        /// meaning.
        /// </summary>
        void OnAdClicked(int type);

        void OnAdShow(int type);
    }

    #endregion

    #region Splash
    public interface ISplashAdInteractionListener
    {
        void OnAdClicked(int type);
        void OnAdShow(int type);

        /// <summary>
        /// OnAdSkip and OnAdTimeOver are separate callbacks, so an implementation can handle a skip
        /// and a timeout differently.
        /// </summary>
        void OnAdSkip();

        void OnAdTimeOver();
    }

    #endregion

    #region InteractionAd
    public interface IInteractionAdInteractionListener
    {
        void OnAdClicked();

        void OnAdShow();

        void OnAdDismiss();
    }

    #endregion



    #endregion

    #region Load Listeners

    #region BannerAdListener
    public interface IBannerAdListener
    {
        void OnError(int code, string message);

        void OnBannerAdLoad(BannerAd ad);
    }
    #endregion

    #region SplashAdListener
    public interface ISplashAdListener
    {
        void OnError(int code, string message);
        void OnSplashAdLoad(SplashAd ad);
    }
    #endregion

    #region InteractionAdListener

    public interface IInteractionAdListener
    {
        void OnError(int code, string message);

        void OnInteractionAdLoad(InteractionAd ad);
    }

    #endregion

    #region FeedAdListener
    public interface IFeedAdListener
    {
        void OnError(int code, string message);

        /// <summary>
        /// Feed and draw-feed loads deliver IList, while express loads deliver a concrete List.
        /// </summary>
        void OnFeedAdLoad(IList<FeedAd> ads);
    }
    #endregion

    #region ExpressAdListener
    public interface IExpressAdListener
    {
        void OnError(int code, string message);

        void OnExpressAdLoad(List<ExpressAd> ads);
    }
    #endregion

    #region DrawFeedAdListener
    public interface IDrawFeedAdListener
    {
        void OnError(int code, string message);

        void OnDrawFeedAdLoad(IList<DrawFeedAd> ads);
    }
    #endregion

    #region NatieAdListener

    public interface INativeAdListener
    {
        void OnError(int code, string message);

        /// <summary>
        /// The AndroidJavaObject parameter is a Java-side object reached through Unity's Android
        /// bridge.
        /// </summary>
        void OnNativeAdLoad(AndroidJavaObject list, NativeAd ad);
    }

    #endregion
    #endregion 

    public interface IDislikeInteractionListener
    {
        /// <summary>
        /// position and value identify the chosen dislike option.
        /// </summary>
        void OnSelected(int position, string value);

        void OnCancel();
    }
}
