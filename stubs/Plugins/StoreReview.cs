// Stand-in for Plugin.StoreReview: prints the review request the store would show.
using System;
using System.Threading.Tasks;

namespace Plugin.StoreReview
{
    public static class CrossStoreReview
    {
        public static StoreReview Current { get; } = new StoreReview();
    }

    public class StoreReview
    {
        public Task RequestReview(bool testMode)
        {
            Console.WriteLine("[device] review");
            return Task.CompletedTask;
        }
    }
}
