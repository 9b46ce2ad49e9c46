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
        string sddl = UrlAclApi.WriteSddl(new[] { new SecurityIdentifier("S-1-1-0"), new SecurityIdentifier("S-1-5-21-1-2-3-1001") });

        Assert.Equal("D:(A;;GX;;;S-1-1-0)(A;;GX;;;S-1-5-21-1-2-3-1001)", sddl);
        // a denied account is no user of the reservation; one without a name keeps its SID
        Assert.Equal(new[] { "Everyone", "S-1-5-21-1-2-3-1001" }, UrlAclApi.ReadSddl(sddl + "(D;;GX;;;S-1-5-32-545)"));
    }

    [Fact]
    public void BadPortIsNotValidAndNotSaved()
    {
        var data = new UrlDataCollection { Entry(false, 80, "Everyone"), Entry(false, 70000, "Everyone") };

        Assert.False(data.allValid());
        var exc = Assert.Throws<EUrlException>(() => data.Save());
        Assert.Equal("http://+:70000/QuadatoWeb/", exc.Url);
        data.RemoveAt(1);
        Assert.True(data.allValid());
    }

    // The reservation store and account lookup are Windows calls; here they fail, so the
    // EUrlException tells which reservation and user Save went to write or delete.
    [Fact]
    public void SaveWritesAnAddedReservationWithItsUsers()
    {
        var data = new UrlDataCollection { Entry(true, 80, "Everyone") };
        data.Add(Entry(false, 8080, "Everyone"));

        var exc = Assert.Throws<EUrlException>(() => data.Save());

        Assert.Equal("http://+:8080/QuadatoWeb/", exc.Url);
        Assert.Equal("Everyone", exc.User);
    }

    [Fact]
    public void SaveDeletesRemovedAndChangedReservations()
    {
        var unchanged = Entry(true, 80, "Everyone");
        var data = new UrlDataCollection { unchanged, Entry(true, 81, "Everyone") };
        data.Save();

        data.RemoveAt(1);
        Assert.Equal("http://+:81/QuadatoWeb/", Assert.Throws<EUrlException>(() => data.Save()).Url);

        data = new UrlDataCollection { unchanged };
        unchanged.Port = 82;
        var exc = Assert.Throws<EUrlException>(() => data.Save());
        Assert.Equal("http://+:80/QuadatoWeb/", exc.Url);
        Assert.Equal("", exc.User);
    }
}
