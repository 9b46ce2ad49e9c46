/*
 * Tests for URL reservation data. They check how UrlAclApi writes and reads access strings, how
 * UrlDataCollection validates its entries and how Save turns additions, changes and removals into
 * reservation calls. Entry builds one QuadatoWeb URL on host "+" for a given port and user, marked
 * as reserved or not. Errors come back as EUrlException carrying the URL and, when a user is
 * involved, that user.
 */
using System;
using System.IO;
using System.Linq;
using System.Security.Principal;
using EUrlApi;
using SybeNix;
using Xunit;

public class UrlReservationTests
{
    private static UrlData Entry(bool bReserved, int port, string user)
    {
        var urlData = new UrlData(bReserved) { Service = "QuadatoWeb", Host = "+", Port = port };
        urlData.Users.Add(new User(user));
        return urlData;
    }

    [Fact]
    public void AccessStringIsWrittenAndReadForAccounts()
    {
        // Each SID becomes one allow entry with GX, in the order the SIDs are given.
        string sddl = UrlAclApi.WriteSddl(new[] { new SecurityIdentifier("S-1-1-0"), new SecurityIdentifier("S-1-5-21-1-2-3-1001") });

        Assert.Equal("D:(A;;GX;;;S-1-1-0)(A;;GX;;;S-1-5-21-1-2-3-1001)", sddl);
        // a denied account is no user of the reservation; one without a name keeps its SID
        Assert.Equal(new[] { "Everyone", "S-1-5-21-1-2-3-1001" }, UrlAclApi.ReadSddl(sddl + "(D;;GX;;;S-1-5-32-545)"));
    }

    [Fact]
    public void BadPortIsNotValidAndNotSaved()
    {
        // 70000 is above the highest TCP port, 65535, so the second entry is invalid.
        var data = new UrlDataCollection { Entry(false, 80, "Everyone"), Entry(false, 70000, "Everyone") };

        Assert.False(data.allValid());
        var exc = Assert.Throws<EUrlException>(() => data.Save());
        Assert.Equal("http://+:70000/QuadatoWeb/", exc.Url);
        // Once the bad entry is removed, the remaining port-80 entry passes validation.
        data.RemoveAt(1);
        Assert.True(data.allValid());
    }

    // The reservation store and account look-up are the stand-in stubs/HttpApiNative, on the files
    // named by URLACL_FILE and LSA_ACCOUNTS_FILE; a URL the store lacks can't be deleted.
    [Fact]
    public void SaveWritesAddedChangedAndRemovedReservations()
    {
        string store = Path.GetTempFileName(), accounts = Path.GetTempFileName();
        File.WriteAllText(store, "http://+:80/QuadatoWeb/\tD:(A;;GX;;;S-1-1-0)\nhttp://+:81/Other/\tD:(A;;GX;;;S-1-5-21-1-2-3-1001)\n");
        File.WriteAllText(accounts, "HOST\\anna\tS-1-5-21-1-2-3-1001\nHOST\\ben\tS-1-5-21-1-2-3-1002\n");
        // Both variables must be set before load runs so that Load and Save use the temporary
        // files.
        Environment.SetEnvironmentVariable("URLACL_FILE", store);
        Environment.SetEnvironmentVariable("LSA_ACCOUNTS_FILE", accounts);
        Func<UrlDataCollection> load = () => { var loaded = new UrlDataCollection(); loaded.Load(); return loaded; };
        Func<UrlDataCollection, string[]> show = data => data.Select(urlData => urlData.URL + " " + string.Join(" ", urlData.Users.Select(user => user.Name))).ToArray();

        var data = load();
        Assert.Equal(new[] { "http://+:80/QuadatoWeb/ Everyone", "http://+:81/Other/ S-1-5-21-1-2-3-1001" }, show(data));
        data.RemoveAt(0);
        // The loaded entry for port 81 is moved to 82. After saving, only the 82 URL remains.
        data[0].Port = 82;
        // The lowercase account name resolves to the same SID as HOST\anna.
        var added = Entry(false, 8080, "host\\anna");
        added.Users.Add(new User("HOST\\ben"));
        data.Add(added);
        data.Save();

        Assert.Equal(new[] { "http://+:82/Other/ S-1-5-21-1-2-3-1001", "http://+:8080/QuadatoWeb/ S-1-5-21-1-2-3-1001 S-1-5-21-1-2-3-1002" }, show(load()));
        // 8080 is already in the store from the save above, so adding it again fails with no user
        // named.
        var exc = Assert.Throws<EUrlException>(() => new UrlDataCollection { Entry(false, 8080, "HOST\\ben") }.Save());
        Assert.Equal(("http://+:8080/QuadatoWeb/", ""), (exc.Url, exc.User));
        // carl is not in the accounts file, so the error names that user.
        exc = Assert.Throws<EUrlException>(() => new UrlDataCollection { Entry(false, 9090, "HOST\\carl") }.Save());
        Assert.Equal(("http://+:9090/QuadatoWeb/", "HOST\\carl"), (exc.Url, exc.User));
    }

    [Fact]
    public void SaveDeletesRemovedAndChangedReservations()
    {
        // Entries created with true count as already reserved, so Save has to delete a reservation
        // when one of them is removed or changed.
        var unchanged = Entry(true, 80, "Everyone");
        var data = new UrlDataCollection { unchanged, Entry(true, 81, "Everyone") };
        data.Save();

        data.RemoveAt(1);
        Assert.Equal("http://+:81/QuadatoWeb/", Assert.Throws<EUrlException>(() => data.Save()).Url);

        data = new UrlDataCollection { unchanged };
        // A reserved entry whose port changes makes Save delete the old URL for port 80, and that
        // step fails without naming a user.
        unchanged.Port = 82;
        var exc = Assert.Throws<EUrlException>(() => data.Save());
        Assert.Equal("http://+:80/QuadatoWeb/", exc.Url);
        Assert.Equal("", exc.User);
    }
}
