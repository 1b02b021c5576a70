// Stand-in for Plugin.Geolocator: the position is the phone's answer "location" ("LAT,LON"); with none there is no fix.
using System;
using System.Globalization;
using System.Threading;
using System.Threading.Tasks;
using CustomerApp.Stubs;
using Plugin.Geolocator.Abstractions;

namespace Plugin.Geolocator.Abstractions
{
    public class Position
    {
        public double Latitude { get; set; }
        public double Longitude { get; set; }
    }
}

namespace Plugin.Geolocator
{
    public class CrossGeolocator
    {
        public static CrossGeolocator Current { get; } = new CrossGeolocator();

        public double DesiredAccuracy { get; set; }

        public Task<Position> GetLastKnownLocationAsync() => Task.FromResult(Fix());

        public Task<Position> GetPositionAsync(TimeSpan? timeout = null, CancellationToken? token = null, bool includeHeading = false) =>
            Fix() is Position position ? Task.FromResult(position) : Task.FromCanceled<Position>(new CancellationToken(true));

        static Position Fix()
        {
            Phone.Do("location");
            var parts = Phone.Answer("location", null)?.Split(',');
            return parts == null ? null : new Position { Latitude = double.Parse(parts[0], CultureInfo.InvariantCulture), Longitude = double.Parse(parts[1], CultureInfo.InvariantCulture) };
        }
    }
}
