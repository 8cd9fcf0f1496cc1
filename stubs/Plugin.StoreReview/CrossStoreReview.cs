// Stand-in for Plugin.StoreReview: this machine has no app store, so opening the app's store
// listing is printed to the console.
using System;

namespace Plugin.StoreReview
{
    public sealed class CrossStoreReview
    {
        public static CrossStoreReview Current { get; } = new CrossStoreReview();

        public void OpenStoreListing(string appId) => Console.WriteLine($"[StoreReview] would open the store listing of {appId}");
    }
}
