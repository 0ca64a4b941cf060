// Stand-in for the BetterGeolocator GPS library: the fix is StandIn.Phone.Location (null: GPS off).
using System;
using System.Threading.Tasks;
using StandIn;

namespace BetterGeolocator
{
    public enum GeolocationStatus
    {
        Available, Unavailable
    }

    public class Coordinate
    {
        public double Latitude { get; set; }
        public double Longitude { get; set; }
    }

    public class Location
    {
        public GeolocationStatus Status { get; set; }
        public Coordinate Coordinate { get; set; }
    }

    public class Geolocator
    {
        public void StartCacheLocation(int minDistance)
        {
        }

        public Task<Location> GetLocation(TimeSpan timeout)
        {
            var fix = Phone.Location;
            if (fix == null)
            {
                return Task.FromResult(new Location { Status = GeolocationStatus.Unavailable });
            }
            var coordinate = new Coordinate { Latitude = fix.Value.Latitude, Longitude = fix.Value.Longitude };
            return Task.FromResult(new Location { Status = GeolocationStatus.Available, Coordinate = coordinate });
        }

        public void Clear()
        {
        }
    }
}
