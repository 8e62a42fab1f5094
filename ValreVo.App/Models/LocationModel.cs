/*
 * Coordinate pair kept as strings rather than numbers.
 */
namespace ValreVo.App.Models
{
    public class LocationModel
    {
        public string lon { get; set; }
        public string lat { get; set; }
    }
}
