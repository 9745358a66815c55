// Stands in for the ad types of the ByteDance.Union ad SDK that src/ByteDance/Union/ByteDance.cs names
// (plain declarations: nothing calls them).
namespace ByteDance.Union
{
    public sealed class BannerAd
    {
    }

    public sealed class SplashAd
    {
    }

    public sealed class InteractionAd
    {
    }

    public sealed class FeedAd
    {
    }

    public sealed class ExpressAd
    {
    }

    public sealed class DrawFeedAd
    {
    }

    public sealed class NativeAd
    {
    }
}
