// Stands in for the Chartboost Unity SDK's CBLocation (namespace ChartboostSDK): a named place in the game where
// an ad may be shown. Only the Default location exists; the SDK's other named locations are absent.
namespace ChartboostSDK
{
    public class CBLocation
    {
        private readonly string mName;

        private CBLocation(string name)
        {
            mName = name;
        }

        public static readonly CBLocation Default = new CBLocation("Default");

        public override string ToString()
        {
            return mName;
        }
    }
}
