// Host stand-in: the bridge's text for the cloud add-in (part 013; not the real platform).
public static partial class XEcResstringProvider
{
    public static string GetCloudTitle() { return "Cloud project builder"; }
}
