namespace Jalmenex.Base.Db
{
    /// <summary>
    /// Connection lifetime shared by all managers; Open reports failure through its result.
    /// </summary>
    public interface IDbManager
    {
        string Path { get; }
        bool IsClosed();
        Result<bool> Open();
        void Close();
    }
}
