// Stands in for the Unity Ads service: an ad is always ready, and showing one only prints
// "Advertisement shown" to standard output.
namespace UnityEngine.Advertisements
{
    public static class Advertisement
    {
        public static bool IsReady()
        {
            return true;
        }

        public static void Show()
        {
            System.Console.WriteLine("Advertisement shown");
        }
    }
}
