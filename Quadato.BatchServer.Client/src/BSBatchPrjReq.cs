namespace Quadato.BatchServer.Client
{
    /// <summary>
    /// Project open modes a batch job can request.
    /// </summary>
    public enum BSBatchPrjReq
    {
        BSPROJOPEN_STANDARD = 0,
        BSPROJOPEN_EXCLUSIVE,
        BSPROJOPEN_READONLY,
        BSPROJOPEN_WRITABLE
    }
}
