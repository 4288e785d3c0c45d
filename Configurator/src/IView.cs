namespace Configurator
{
    /// <summary>
    /// A titled, closable, resizable view that exposes its view model.
    /// </summary>
    public interface IView
    {
        string Title { get; }
        void Close();
        IViewModel ViewModel { get; }
        void SetSize(double Width, double Height);
    }
}
