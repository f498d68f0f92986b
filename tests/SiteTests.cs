/*
 * End-to-end xUnit tests drive the running site over HTTP and check two things: the returned HTML
 * or redirect target, and the rows written to PostgreSQL, read back through the psql command line.
 * xUnit builds a new SiteTests for each test, so each test has its own client, cookie jar and
 * random user name, and sign-in state never carries over between tests. Redirects are not
 * followed, so tests read the Location header to see where an action sent the browser. Form bodies
 * are built from the user name, so SQL checks can find the rows by Username or Cnic.
 */
using System.Diagnostics;
using System.Net;
using System.Text;
using Xunit;

// Talks to the site that "./start.sh test" serves, keeping cookies for the session.
public class SiteTests
{
    /// <summary>
    /// With AllowAutoRedirect off, a 302 comes back as it is, so Redirect can read its Location.
    /// The cookie container carries the session cookie from one call to the next within a test.
    /// </summary>
    readonly HttpClient client = new HttpClient(new HttpClientHandler { AllowAutoRedirect = false, CookieContainer = new CookieContainer() })
    {
        // The SITE environment variable overrides the local default address.
        BaseAddress = new Uri(Environment.GetEnvironmentVariable("SITE") ?? "http://127.0.0.1:8080")
    };
    /// <summary>
    /// The letter "u" plus the first 8 hex digits of a GUID, such as "u3f9a0c12". It differs per
    /// test, and because it holds only letters and digits it goes into form bodies and SQL literals
    /// without escaping.
    /// </summary>
    readonly string user = "u" + Guid.NewGuid().ToString("N")[..8];

    Task<HttpResponseMessage> Post(string path, string form) =>
        client.PostAsync(path, new StringContent(form, Encoding.UTF8, "application/x-www-form-urlencoded"));

    /// <summary>
    /// If the response is not a redirect, Location is null, and reading OriginalString throws,
    /// which fails the test.
    /// </summary>
    async Task<string> Redirect(string path, string form) => (await Post(path, form)).Headers.Location!.OriginalString;

    async Task<string> PostPage(string path, string form) => await (await Post(path, form)).Content.ReadAsStringAsync();

    /// <summary>
    /// The -t and -A flags make psql print only the bare value, such as "1" or "t", and -c runs the
    /// one query. Standard output is read to the end before WaitForExit, so a full pipe cannot
    /// block the child.
    /// </summary>
    static string Sql(string query)
    {
        var psql = Process.Start(new ProcessStartInfo("psql") { RedirectStandardOutput = true, ArgumentList = { "-h", "127.0.0.1", "-U", "transport", "-tAc", query } })!;
        var output = psql.StandardOutput.ReadToEnd().Trim();
        psql.WaitForExit();
        return output;
    }

    /// <summary>
    /// Creates the account, then logs in with it; both steps must redirect to the student page.
    /// </summary>
    async Task SignIn()
    {
        Assert.Equal("/Student/StudentUI", await Redirect("/Student/SignupAction", $"Username={user}&Password=pw&Email={user}@x&Cnic={user}"));
        Assert.Equal("/Student/StudentUI", await Redirect("/Student/StudentLogin", $"Username={user}&Password=pw"));
    }

    /// <summary>
    /// Cnic and Email come from the user name, so statuscheck and the SQL counts match this test's
    /// row. An empty name gives an incomplete form.
    /// </summary>
    string Application(string name) =>
        $"Name={name}&Father_Name=F&Cnic={user}&Phone_num=1&Institution=U&Session_start=2024&Session_end=2028&Roll_num=7&Card_type=bus&Email={user}@x";

    [Fact]
    public async Task PublicPagesAnswerWithHeadingAndMenu()
    {
        foreach (var (page, heading) in new[] { ("Index", "Transportation System"), ("lroutes", "Local Routes"), ("hroutes", "Highway Routes"),
            ("Investmnt", "Investment"), ("Managmnt", "Management"), ("Plans", "Plans"), ("Mission", "Mission"), ("Directors", "Directors") })
        {
            var html = await client.GetStringAsync("/Home/" + page);
            Assert.Contains($"<h2>{heading}</h2>", html);
            Assert.Contains("href=\"/Student/Sigin\"", html);
        }
    }

    [Fact]
    public async Task SignUpSavesTheStudent()
    {
        Assert.Equal("/Student/StudentUI", await Redirect("/Student/SignupAction", $"Username={user}&Password=pw&Email=e&Cnic=c"));
        Assert.Equal("1", Sql($"SELECT count(*) FROM signup WHERE \"Username\" = '{user}'"));
    }

    [Fact]
    public async Task SignInKeepsTheUserOnlyWithRightCredentials()
    {
        // Before signup the account does not exist, so the login redirects back to the sign-in
        // page.
        Assert.Equal("/Student/Sigin", await Redirect("/Student/StudentLogin", $"Username={user}&Password=pw"));
        await SignIn();
        Assert.Contains("<h2>Student</h2>", await client.GetStringAsync("/Student/StudentUI"));
        Assert.Equal("/Student/Sigin", await Redirect("/Student/StudentLogin", $"Username={user}&Password=wrong"));
    }

    [Fact]
    public async Task UsernameCheckAnswersFalseForATakenName()
    {
        // Before signup the name is free, so both controllers answer "true".
        foreach (var controller in new[] { "Student", "Home" })
            Assert.Equal("true", await client.GetStringAsync($"/{controller}/CheckUserName?Username={user}"));
        await SignIn();
        foreach (var controller in new[] { "Student", "Home" })
            Assert.Equal("false", await client.GetStringAsync($"/{controller}/CheckUserName?Username={user}"));
    }

    [Fact]
    public async Task AdminSignInNeedsARowOfAdmin()
    {
        // Expects an admin row named testadmin with password testpass to exist already. A wrong
        // password sends the browser back to the login page.
        Assert.Equal("/Admin/AdminLogin", await Redirect("/Admin/AdminLogin", "Name=testadmin&Password=wrong"));
        Assert.Equal("/Admin/AdminUI", await Redirect("/Admin/AdminLogin", "Name=testadmin&Password=testpass"));
    }

    [Fact]
    public async Task FirstRequestCreatesTheMembershipTable()
    {
        await client.GetStringAsync("/");
        // to_regclass gives NULL for a missing table, and psql prints the boolean result as "t" or
        // "f".
        Assert.Equal("t", Sql("SELECT to_regclass('\"UserProfile\"') IS NOT NULL"));
    }

    [Fact]
    public async Task ApplyingSavesOnlyACompleteApplicationOfASignedInStudent()
    {
        // A visitor who is not signed in gets the sign-in page instead of the form.
        Assert.Contains("<h2>Sign in</h2>", await client.GetStringAsync("/Student/Create"));
        await SignIn();
        Assert.Contains("This Field is required", await PostPage("/Student/Create", Application("")));
        Assert.Equal("0", Sql($"SELECT count(*) FROM student WHERE \"Cnic\" = '{user}'"));
        Assert.Equal("/Student/StudentUI", await Redirect("/Student/Create", Application("Ann")));
        Assert.Equal("1", Sql($"SELECT count(*) FROM student WHERE \"Cnic\" = '{user}'"));
    }

    [Fact]
    public async Task ReviewOfASignedInStudentIsSaved()
    {
        await SignIn();
        Assert.Contains("<h2>Student</h2>", await PostPage("/Student/reviews", $"review1={user}"));
        Assert.Equal("jd", Sql($"SELECT reviewee FROM review WHERE review = '{user}'"));
    }

    [Fact]
    public async Task StatusCheckFindsOnlyASavedApplication()
    {
        await SignIn();
        await Post("/Student/Create", Application("Ann"));
        Assert.Contains("Your application was found.", await PostPage("/Student/statuscheck", $"Cnic={user}&Email={user}@x"));
        Assert.Contains("No application with that Cnic and Email.", await PostPage("/Student/statuscheck", $"Cnic={user}&Email=other"));
    }

    [Fact]
    public async Task AdminListsAndDeletesWhatStudentsSaved()
    {
        Assert.Contains("<h2>Admin sign in</h2>", await client.GetStringAsync("/Admin/StudentData"));
        await SignIn();
        await Post("/Student/Create", Application("Ann"));
        await Post("/Student/reviews", $"review1={user}");
        await Post("/Admin/AdminLogin", "Name=testadmin&Password=testpass");
        // The third item is a table and key column that the queries finish with "= 'user'". For
        // example, "student WHERE \"Cnic\"" becomes SELECT count(*) FROM student WHERE "Cnic" =
        // 'u3f9a0c12'.
        foreach (var (list, delete, table) in new[] { ("StudentData", "DeleteStudent", "student WHERE \"Cnic\""), ("ReviewData", "DeleteReview", "review WHERE review") })
        {
            var link = $"/Admin/{delete}/" + Sql($"SELECT \"Id\" FROM {table} = '{user}'");
            var page = await client.GetStringAsync("/Admin/" + list);
            Assert.Contains($"action=\"{link}\"", page);
            // A plain GET of the delete link must leave the row in place; only the POST with the
            // antiforgery token removes it.
            await client.GetAsync(link);
            Assert.Equal("1", Sql($"SELECT count(*) FROM {table} = '{user}'"));
            // Takes the text after the first hidden token input's value attribute, up to the next
            // quote.
            var token = page.Split("__RequestVerificationToken\" type=\"hidden\" value=\"")[1].Split('"')[0];
            Assert.Contains("<h2>Admin</h2>", await PostPage(link, "__RequestVerificationToken=" + WebUtility.UrlEncode(token)));
            Assert.Equal("0", Sql($"SELECT count(*) FROM {table} = '{user}'"));
        }
    }

    [Fact]
    public async Task LogoutEndsTheSession()
    {
        await SignIn();
        // Logout redirects to the home page, after which the student page shows the sign-in form
        // again.
        Assert.Equal("/Home/Index", (await client.GetAsync("/Student/logout")).Headers.Location!.OriginalString);
        Assert.Contains("<h2>Sign in</h2>", await client.GetStringAsync("/Student/StudentUI"));
        await Post("/Admin/AdminLogin", "Name=testadmin&Password=testpass");
        Assert.Equal("/Admin/AdminLogin", (await client.GetAsync("/Admin/logout")).Headers.Location!.OriginalString);
        Assert.Contains("<h2>Admin sign in</h2>", await client.GetStringAsync("/Admin/StudentData"));
    }
}
