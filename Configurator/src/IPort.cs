namespace Configurator
{
    /// <summary>
    /// Marks a serial-port record.
    /// </summary>
    public interface IPort
    {
    }
}
