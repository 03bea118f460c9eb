// Example: points a TaldeTo root at the gateway given as the first argument and uses its services.
using System;

namespace Example
{
    static class Program
    {
        static void Main(string[] args)
        {
            const string user = "demo", password = "demo-pass";
            var root = new TaldeTo.TaldeTo { transURL = args[0], statsURL = args[0] };

            var settings = root.Login.GetUserSettings(user, password);
            Console.WriteLine("User type: " + settings.usertype + ", default site " + settings.defaultsiteid);
            foreach (var site in root.Login.GetUserClientSite(user, password, 0, 0).sites)
                Console.WriteLine("Site " + site.siteid + ": " + site.dba + ", " + site.city);
        }
    }
}
