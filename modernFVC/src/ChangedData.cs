/// <summary>
/// Parameter row for change lists; the constructor builds its group header from device type and
/// address, e.g. "X" and 3 give "X, Адрес: 3".
/// </summary>
public class ChangedData : modernFVC.Pages.Data, Configurator.Exporter.Data.IChangedParam
{
    public string GroupHeader { get; set; }
    public Configurator.Device Device { get; set; }
    public ChangedData(string deviceType, int address)
    {
        GroupHeader = $"{deviceType}, Адрес: {address}";
    }
}
