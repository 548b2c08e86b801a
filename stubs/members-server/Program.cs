// Stand-in for the members server's list-emergency-contacts.php: it answers the member list that
// CALSAVIK downloads to an account of members.xml, and an <error> to any other. Bind it to loopback
// with --urls; the app reaches it through an http_proxy setting.
using System.Xml.Linq;

WebApplication app = WebApplication.Create(args);
XElement club = XElement.Load(Path.Combine(AppContext.BaseDirectory, "members.xml"));

app.MapPost("/list-emergency-contacts.php", async (HttpRequest request) =>
{
    IFormCollection form = await request.ReadFormAsync();
    string? user = form["user"], pwd = form["pwd"];
    XElement answer = new XElement("members");
    if (club.Elements("account").Any(account => (string?)account.Attribute("user") == user && (string?)account.Attribute("pwd") == pwd))
    {
        answer.Add(club.Elements("member").Select(member => new XElement("member",
            new XElement("fullName", (string?)member.Attribute("name")),
            new XElement("mobile", (string?)member.Attribute("mobile") ?? "Unavailable"),
            new XElement("emergencyContact", string.Join("|||", member.Elements("contact").Select(contact => contact.Value))))));
    }
    else
    {
        answer.Add(new XElement("error", "Your user name or password is not recognised"));
    }
    return Results.Content(answer.ToString(), "text/xml");
});

app.Run();
