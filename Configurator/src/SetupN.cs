namespace Configurator
{
    /// <summary>
    /// Selects parameter setup 1 or 2, with Undefined as zero.
    /// </summary>
    public enum SetupN
    {
        Undefined = 0,
        Setup1 = 1,
        Setup2 = 2
    }
}
