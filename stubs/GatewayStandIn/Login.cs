// The gateway's plain stand-in: the Login endpoints, answered from the users, clients and sites of
// gateway.xml.
using System.Collections.Specialized;
using System.Linq;
using System.Xml.Linq;

namespace GatewayStandIn
{
    public partial class Gateway
    {
        void AddLogin()
        {
            routes["/wswebservices/login.asmx/GetUserSettings2"] = GetUserSettings;
            routes["/wswebservices/login.asmx/GetUserClientSite3"] = GetUserClientSite;
            routes["/wswebservices/login.asmx/GetUserClients"] = GetUserClients;
        }

        Reply GetUserSettings(NameValueCollection q)
        {
            var user = User(q);
            if (user == null) return Denied();
            return Ok(string.Concat(user.Element("settings").Elements().Select(Flat)));
        }

        /// <summary>The sites of the asked client (any of the user's clients for 0), only the asked site when siteid is not 0.</summary>
        Reply GetUserClientSite(NameValueCollection q)
        {
            var user = User(q);
            if (user == null) return Denied();
            int clientid = Int(q["clientid"]), siteid = Int(q["siteid"]);
            var sites = ClientsOf(user).Elements("site")
                .Where(s => (clientid == 0 || (int)s.Element("clientid") == clientid) && (siteid == 0 || (int)s.Element("siteid") == siteid));
            return Ok("<sitelist>" + string.Concat(sites.Select(Flat)) + "</sitelist>");
        }

        Reply GetUserClients(NameValueCollection q)
        {
            var user = User(q);
            if (user == null) return Denied();
            return Ok("<ClientList>" + string.Concat(ClientsOf(user).Select(c => "<client>" + Flat(c.Element("clientid")) + Flat(c.Element("company")) + "</client>")) + "</ClientList>");
        }
    }
}
