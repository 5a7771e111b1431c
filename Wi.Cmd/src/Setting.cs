namespace Wi.Cmd
{
    /// <summary>
    /// The document of the list search: empty, so every record of the table is listed.
    /// </summary>
    public class Setting
    {
    }
}
