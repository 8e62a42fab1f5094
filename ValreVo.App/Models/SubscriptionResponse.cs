/*
 * Reply to a push subscription post; AppService reads only this flag.
 */
namespace ValreVo.App.Models
{
    public class SubscriptionResponse
    {
        public bool success { get; set; }
    }
}
